/*
 * Scrolls a texture by writing a rising offset, wrapped back into 0..1, into the _TexOffset
 * property of this renderer's own material instance.
 */
using UnityEngine;

namespace Scripts.Common
{
public class FOWTileOffsetTexture : MonoBehaviour {

	private Material mat;
	private float offset;
	// Use this for initialization
	void Start () 
	{
		mat = this.GetComponent<MeshRenderer> ().material;
	}
	
	void FixedUpdate () 
	{
		// Inside FixedUpdate, Time.deltaTime is the fixed step, so the offset grows by 0.01 per
		// second and wraps about every 100 seconds.
		offset += Time.deltaTime * .01f;

		if (offset > 1.0f)
			offset--;

		mat.SetFloat ("_TexOffset", offset);
	}
}
}
