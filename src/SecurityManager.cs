using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

/// <summary>
/// If the app's identifier differs from appIdentifier, the scripts object is destroyed and the app
/// quits.
/// </summary>
public class SecurityManager : MonoBehaviour {

    // Only need the game objects for the scripts that do the actual work of the game
    // The objects storing the scripts
    public GameObject scriptsGameObject;
    // The identifier for my game on the Google Play store
    public string appIdentifier;


    // Start is called before the first frame update
    void Start() {
        // Check if the app identifier for this game is the same as that of my game on the Google Play store, and if not
        if (appIdentifier != Application.identifier) {
            // Stop the scripts from executing
            Destroy(scriptsGameObject);
            // Quit the game
            Application.Quit();
        }
    }

}
