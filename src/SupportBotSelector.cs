/*
 * Destroys the support bot object on Awake and activates the player object.
 */
using UnityEngine;

public class SupportBotSelector : MonoBehaviour {
    public GameObject Player;

    public GameObject SupportBot;

    void Awake () {
        Destroy(SupportBot);
        Player.SetActive(true);
    }

}
