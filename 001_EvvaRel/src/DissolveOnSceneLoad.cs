using UnityEngine;

public class DissolveOnSceneLoad : MonoBehaviour {

	public float dissolveSpeed = .1f;
	float sliceAmount;

    bool dissolve;

	// Use this for initialization
	void Start () {
        dissolve = true;
	}
	
	// Update is called once per frame
	void Update () {
        if (dissolve == true)
        {
            sliceAmount -= Time.deltaTime * dissolveSpeed;
            // sliceAmount starts at 0 and only falls. With the default speed 0.1, the power drops
            // from 0.65 by about 0.078 per second, since sin(0.9) ≈ 0.78.
            transform.GetComponent<Renderer>().material.SetFloat("_DissolvePower", 0.65f + Mathf.Sin(0.9f) * sliceAmount);
        }
	}
}
