/*
 * Lets an animation event deactivate the object this component sits on.
 */
using UnityEngine;

public class AniEvent : MonoBehaviour {

    public void GameObjectDisable()
    {
        this.gameObject.SetActive(false);
    }
}
