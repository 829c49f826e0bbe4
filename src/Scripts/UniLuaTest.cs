/*
 * Runs a one-line Lua script through UniLua and logs the result. Global a starts at 1, the script
 * sets it to i1 + i2, and the value is read back; with i1 2 and i2 3 it logs 5.
 */
using UnityEngine;
using UniLua;

namespace Scripts
{
	public class UniLuaTest : MonoBehaviour
	{
		[SerializeField] private int i1;
		[SerializeField] private int i2;

		void Start ()
		{
			ILuaState state = LuaAPI.NewState ();
			state.PushInteger (1);
			state.SetGlobal ("a");

			ThreadStatus status = state.L_DoString (string.Format("a = {0} + {1}", i1, i2));
			Debug.Log ("LUA_STATUS: " + status);
			if (status != ThreadStatus.LUA_OK)
				Debug.LogError ("Error parsing lua code");
			
			state.GetGlobal ("a");
			// Index -1 is the top of the Lua stack, which holds the value GetGlobal just pushed.
			int ret = state.ToInteger(-1);
			Debug.Log ("UniLua Ret: " + ret);
		}
	}
}
