/*
 * Drives a blur material on a UI Image. Awake swaps in a fresh material built from the
 * Custom/SimpleGrabPassBlur shader. Every frame, in edit mode too, Update copies Distortion and
 * color into the material's _Distortion and _Color properties.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GrabPass : MonoBehaviour {
	public float Distortion = 1.25f;
	public Color color = new Color(1,1,1,1);

	//assign the blur effect via script serialized in the component.
	void Awake(){
		if(GetComponent<Image>().material != null)
			GetComponent<Image>().material = new Material(Shader.Find("Custom/SimpleGrabPassBlur"));
	}

	// Update is called once per frame
	void Update () {
		GetComponent<Image>().material.SetFloat("_Distortion", Distortion);
		GetComponent<Image>().material.SetColor("_Color", color);
	}
}
