/*
 * Each time the button is enabled, it counts down from 5 while pulsing between scales 1.5 and 1.3
 * over 1 s per pulse. After the pulses it shrinks to zero and disables itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class ReviveButtonScript : MonoBehaviour {
    public GameObject text;
    Sequence closeSeq;
    private void OnEnable() {
        int time = 5;
        text.GetComponent<TextMeshProUGUI>().SetText(time.ToString());
        transform.localScale = new Vector3(1.5f, 1.5f, 1);
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(1.3f, 0.5f).SetEase(Ease.InOutSine));
        seq.Append(transform.DOScale(1.5f, 0.5f).SetEase(Ease.InOutSine));
        seq.AppendCallback(() => {
            if (time > 0)
                time--;
            text.GetComponent<TextMeshProUGUI>().SetText(time.ToString());
        });
        // Six pulses give six ticks, but time stops at 0, so the text reaches 0 one pulse before
        // the shrink.
        seq.SetLoops(6);

        closeSeq = DOTween.Sequence();
        closeSeq.Append(seq);
        closeSeq.Append(transform.DOScale(0, 0.5f));
        closeSeq.AppendCallback(
            () => {
                gameObject.SetActive(false);
            }
            );

        closeSeq.Play();
    }

    /// <summary>
    /// Killing closeSeq stops the countdown from running on after the button is hidden.
    /// </summary>
    private void OnDisable() {
        gameObject.SetActive(false);
        closeSeq.Kill();
    }
}
