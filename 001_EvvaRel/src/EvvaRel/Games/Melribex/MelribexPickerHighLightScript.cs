/*
 * Each frame moves the highlight right and up relative to the dialog anchor. Once it is more than
 * 2400 units to the right of the anchor it wraps back, and its vertical direction reverses outside
 * plus or minus 400.
 */
using UnityEngine;

namespace EvvaRel.Games.Melribex
{
  public class MelribexPickerHighLightScript : MonoBehaviour
  {
    private float width = 2400.0f;
    private float height = 400.0f;
    public float velocityX = 600.0f;
    public float velocityY = 200.0f;

    void Update()
    {
      transform.position += Time.deltaTime * Vector3.right * velocityX + Time.deltaTime * Vector3.up * velocityY;
      Vector3 distance = transform.position - ViewManager.GetInstance().GetDialogAnchor().transform.position;
      if (distance.x > width)
        transform.position += Vector3.left * width * 2.0f;
      if (distance.y > height || distance.y < -height)
        velocityY = -velocityY;
    }
  }
}
