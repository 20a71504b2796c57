/*
 * Scrolls the material's texture vertically at scrollSpeed units per second, e.g. offset 8 after 2
 * s.
 */
using UnityEngine;

[System.Serializable]
public class WaterfallEffect : MonoBehaviour 
{
    public float scrollSpeed = 4.0f;

    public virtual void Update () 
    {
        float offset = Time.time * scrollSpeed;
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, offset);
    }
}
