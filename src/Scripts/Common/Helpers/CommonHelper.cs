/*
 * Shared helpers for the battle scenes. SetupArenaArea stores the arena rectangle in static
 * fields, and every grid and screen mapping reads them; these mappings treat the arena as 18
 * columns by 32 rows and server coordinates as 1080 by 1920, so SetupArenaArea must run first.
 * Other helpers load sprites from Resources, build MOD and VAR components from parsed data, and
 * place prefabs and UI objects. The rest pick animation directions and create a random user id
 * once, then keep it in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using Scripts.Common.Data;
using GameDevWare.Serialization;
using Core.Game.Network.Arena.Requests;
using Scripts.Scenes.Battle.Views;
using System;
using System.Linq;

namespace Scripts.Common.Helpers
{
    public static class CommonHelper
    {
        /// <summary>
        /// Only the x of left and right and the y of top and bottom are read. SetupArenaArea fills
        /// left and bottom from one corner, and right and top from the other.
        /// </summary>
        private static Vector3 leftArenaPos;
        private static Vector3 rightArenaPos;
        private static Vector3 topArenaPos;
        private static Vector3 bottomArenaPos;

        private static readonly IUdidCreator udidCreator = new LocalRandomUdidCreator();

        /// <summary>
        /// Removes the SoundWrapper components first and then every AudioSource still under obj, so
        /// nothing on the object can keep playing.
        /// </summary>
        public static void DestroyAllSoundsFrom(GameObject obj)
        {
            Scripts.Core.SfxHelper.SoundWrapper[] soundFabs = obj.GetComponentsInChildren<Scripts.Core.SfxHelper.SoundWrapper>();
            for(int i = 0; i < soundFabs.Length; ++i)
            {
                UnityEngine.Object.Destroy(soundFabs[i]);
            }
            // остались еще группированные звуки
            AudioSource[] groupedSounds = obj.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < groupedSounds.Length; ++i)
            {
                UnityEngine.Object.Destroy(groupedSounds[i]);
            }
        }

        /// <summary>
        /// Reparents the mascot and stretches its RectTransform over the whole parent with zero
        /// margins.
        /// </summary>
        public static void SetupTutorialMascot(GameObject mascotObj, Transform parent, bool autoAdaptive = false)
        {
            mascotObj.transform.SetParent(parent);
            mascotObj.transform.localScale = Vector3.one;
            mascotObj.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
            mascotObj.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);
            mascotObj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            mascotObj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            if (autoAdaptive)
            {
                // 0.5625 brilliant Apple Watch 42mm / 0.6036 Blackberry DTEK60 / 0.7501 iPad 3:4 / 0.75 iPhone 3:4 / 0.8337 OnePlus 5T
                float lowX = 0.5625f;
                float highX = 0.75f;
                float curX = (float)Screen.width / Screen.height;
                // k shrinks linearly from 1 at a width/height ratio of 0.5625 to 0.8 at 0.75, so a
                // 0.65625 screen gets 0.9. Wider screens keep shrinking below 0.8.
                float k = 1.0f - ((curX - lowX) / (highX - lowX) * 0.2f);
                mascotObj.transform.localScale = new Vector3(k, k, 1.0f);
                // The inner "root" child must exist, or Find returns null and this line throws.
                mascotObj.transform.Find("root").localScale = Vector3.one * 0.8f;
            }
        }

        /// <summary>
        /// When inverse is set, mirrors a grid cell through the arena's centre, so (0, 0) becomes
        /// (17, 31). The result is still a cell coordinate.
        /// </summary>
        public static Vector2Int PositionCellToWorldWithInverse(Vector2Int cellPos, bool inverse)
        {
            if (inverse)
            {
                cellPos.x = Constants.SERVER_GRID_WIDTH - cellPos.x - 1;
                cellPos.y = Constants.SERVER_GRID_HEIGHT - cellPos.y - 1;
            }
            return cellPos;
        }

        /// <summary>
        /// Uses step sizes of arena width / 18 and height / 32, measured from the arena's middle,
        /// with rows counting down from the top. In an 18 by 32 arena, cell (0, 0) maps to (-9, 17)
        /// and cell (9, 16) maps to (0, 1).
        /// </summary>
        public static Vector2 PositionCenterCellToWorld(Vector2Int cellPos)
        {
            Vector2 worldPos = Vector2.zero;
            float stepSizeX = (rightArenaPos.x - leftArenaPos.x) / Constants.SERVER_GRID_WIDTH;
            float stepSizeY = (topArenaPos.y - bottomArenaPos.y) / Constants.SERVER_GRID_HEIGHT;
            worldPos.x = stepSizeX * cellPos.x - (rightArenaPos.x - leftArenaPos.x) / 2;
            worldPos.y = -stepSizeY * cellPos.y + (topArenaPos.y - bottomArenaPos.y) / 2 + stepSizeY;
            return worldPos;
        }

        public static Vector2 PositionBuildingCellToWorld(Vector2Int cellPos, Vector2Int entSize)
        {
            Vector2 worldPos = Vector2.zero;
            float stepSizeX = (rightArenaPos.x - leftArenaPos.x) / Constants.SERVER_GRID_WIDTH;
            float stepSizeY = (topArenaPos.y - bottomArenaPos.y) / Constants.SERVER_GRID_HEIGHT;
            worldPos.x = stepSizeX * cellPos.x - (rightArenaPos.x - leftArenaPos.x) / 2;
            worldPos.y = -stepSizeY * cellPos.y + (topArenaPos.y - bottomArenaPos.y) / 2 + stepSizeY;
            // Entities larger than one cell are shifted by half their extra size. A 2 by 2
            // building at cell (0, 0) in an 18 by 32 arena sits at (-8.5, 16.5).
            worldPos.x += (entSize.x - 1) * 0.5f * stepSizeX;
            worldPos.y -= (entSize.y - 1) * 0.5f * stepSizeY;
            return worldPos;
        }

        /// <summary>
        /// Interpolates linearly from lowValue at a width/height ratio of 0.5859375 to highValue at
        /// 0.75, then truncates toward zero. With 100 and 200, a 0.66796875 screen gives 150.
        /// Ratios outside the range extrapolate beyond both values.
        /// </summary>
        public static int GetValueFromScreenRatio(int lowValue, int highValue)
        {
            float lowX = 0.5859375f;
            float highX = 0.75f;
            float curX = (float)Screen.width / Screen.height;
            float dist = highX - lowX;
            float toCur = curX - lowX;
            float k = toCur / dist;
            return (int)(lowValue + (k * (highValue - lowValue)));
        }

        /// <summary>
        /// Tries a standalone texture at the Resources path first, then a sprite of that name
        /// inside the folder's atlas, which keeps only its own region of the atlas. If neither is
        /// found, it logs an error and returns null.
        /// </summary>
        public static Sprite CreateSprite(string spr)
        {
            Texture2D tex = UnityEngine.Resources.Load<Texture2D>(spr);
            Rect atlasRect = new Rect();
            if (tex == null)
            {
                tex = LoadTextureFromAtlas(spr, out atlasRect);
            }
            if (tex == null)
            {
                Debug.LogError("Cannot load texture: " + spr);
                return null;
            }
            if (atlasRect.width > 0)
            {
                return Sprite.Create(tex, atlasRect, new Vector2(0.5f, 0.5f));
            }
            return CreateSprite(tex);
        }

        /// <summary>
        /// For "UI/Icons/sword", it loads every sprite under "UI/Icons" and returns the texture of
        /// the first one named "sword". That is the whole texture the sprite sits on; rect is the
        /// sprite's region of it. A path without '/' or with no match returns null.
        /// </summary>
        public static Texture2D LoadTextureFromAtlas(string spr, out Rect rect)
        {
            Texture2D retTex = null;
            rect = new Rect();
            string[] ss = spr.Split('/');
            if (ss.Length > 1)
            {
                List<string> subPath = new List<string>();
                for (int i = 0; i < ss.Length; ++i)
                {
                    subPath.Add(ss[i]);
                }
                subPath.RemoveAt(subPath.Count - 1);
                string newPath = String.Join("/", subPath.ToArray());

                Sprite[] arr = UnityEngine.Resources.LoadAll<Sprite>(newPath);
                if (arr != null)
                {
                    for (int i = 0; i < arr.Length; ++i)
                    {
                        if (arr[i].name == ss[ss.Length - 1])
                        {
                            retTex = arr[i].texture;
                            rect = arr[i].rect;
                            break;
                        }
                    }
                }
            }
            return retTex;
        }

        public static Sprite CreateSprite(Texture2D tex)
        {
            // The sprite covers the whole texture, with its pivot at the centre.
            return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Only BUILDING and UNIT items carry an alias; any other type yields an empty string. A
        /// condition of the wrong class throws InvalidCastException.
        /// </summary>
        public static string GetAlias(ItemData item)
        {
            string value = string.Empty;
            if (item.Type == "BUILDING")
            {
                value = ((BuildingCondition)item.Condition).GetVarValue("alias");
            }
            else if (item.Type == "UNIT")
            {
                value = ((UnitCondition)item.Condition).GetVarValue("alias");
            }
            return value;
        }

        public static int GetCellRow(int row, IPlayerData playerData)
        {
            // Mirrors rows 0..8 for the inverted player, so row 2 becomes 6.
            return playerData.InverseForMe ? 8 - row : row;
        }

        public static int GetCellIndex(int row, int index, IPlayerData playerData)
        {
            // Rows hold five cells; when inverted, index 0 becomes 4 and 4 becomes 0.
            int count = 5;
            return playerData.InverseForMe ? count - index - 1 : index;
        }

        /// <summary>
        /// Adds one MOD component per entry onto root's game object and sets it up from that entry.
        /// Each entry must be an IndexedDictionary, and a null list gives an empty array.
        /// </summary>
        public static MOD[] ParseMods(Transform root, List<object> modsList)
        {
            if (modsList == null)
            {
                return new MOD[0];
            }

            MOD[] mods = new MOD[modsList.Count];
            for (int i = 0; i < mods.Length; ++i)
            {
                IndexedDictionary<string, object> dict = (IndexedDictionary<string, object>)modsList[i];
                mods[i] = root.gameObject.AddComponent<MOD>();
                mods[i].Setup(dict);
            }
            return mods;
        }

        public static VAR[] ParseVars(Transform root, List<object> varsList)
        {
            if (varsList == null)
            {
                return new VAR[0];
            }

            VAR[] vars = new VAR[varsList.Count];
            for (int i = 0; i < varsList.Count; ++i)
            {
                IndexedDictionary<string, object> dict = (IndexedDictionary<string, object>)varsList[i];
                vars[i] = root.gameObject.AddComponent<VAR>();

                // Only name and value are read here, so TypeId stays unset on these VARs.
                vars[i].SetupNameValue(dict);
            }
            return vars;
        }

        /// <summary>
        /// A missing key and a null value both give default(T). Otherwise the stored object is cast
        /// directly, so a value of another type throws InvalidCastException instead of being
        /// converted.
        /// </summary>
        public static T GetDictValue<T>(string key, Dictionary<string, object> inData)
        {
            if (!inData.ContainsKey(key))
            {
                return default(T);
            }
            if (inData[key] == null)
            {
                return default(T);
            }
            return (T)inData[key];
        }

        /// <summary>
        /// Scans every active BaseEntityView in the scene on each call. Returns the transform of
        /// the first one with a matching Id, or null.
        /// </summary>
        public static Transform FindActor(int id)
        {
            BaseEntityView[] views = GameObject.FindObjectsOfType<BaseEntityView>();
            foreach (BaseEntityView view in views)
            {
                if (id == view.Id)
                {
                    return view.transform;
                }
            }
            return null;
        }

        public static int GetAnimationDirIndex(Vector3 dir, bool attackNow)
        {
            // Vector2.Angle gives only 0..180, so the sign is taken from dir.y and negative angles
            // are wrapped into 0..360. For dir (0, -1), the angle 90 becomes -90, then 270, which
            // falls in 45-degree sector 6; while attacking, the result is 16.
            float angle360 = Vector2.Angle(new Vector2(1, 0), dir);
            if (dir.y < 0)
            {
                angle360 = -angle360;
            }
            if (angle360 < 0)
            {
                angle360 += 360;
            }
            int sprInd = (int)(angle360 / 45.0f); //0..8
            sprInd += (attackNow) ? 10 : 0; // attack spr index
            return sprInd;
        }

        /// <summary>
        /// Must run before any mapping method. Until then every arena position is zero and the step
        /// sizes divide by zero.
        /// </summary>
        public static void SetupArenaArea(Transform leftBottomTr, Transform rightTopTr)
        {
            leftArenaPos = leftBottomTr.position;
            rightArenaPos = rightTopTr.position;
            topArenaPos = rightTopTr.position;
            bottomArenaPos = leftBottomTr.position;
        }

        public static Vector2Int PositionClientToServer(float x, float y, bool inverseForMe, bool ignoreInverse = false)
        {
            float minX = 0;
            float minY = 0;
            Vector2 c = Vector2.zero;
            c.x = (x - minX - leftArenaPos.x) / (rightArenaPos.x - leftArenaPos.x);
            c.y = (y - minY - bottomArenaPos.y) / (topArenaPos.y - bottomArenaPos.y);
            // For the normal player y is flipped; for the inverted player x is flipped instead.
            // Example: arena (0, 0) to (18, 32), point (4.5, 30), normal player. c = (0.25,
            // 0.9375), y flips to 0.0625, which gives cell (4, 2).
            if (!ignoreInverse)
            {
                if (inverseForMe)
                {
                    c.x = 1.0f - c.x;
                }
                else
                {
                    c.y = 1.0f - c.y;
                }
            }

            Vector2Int d = Vector2Int.zero;
            d.x = (int)(c.x * Constants.SERVER_GRID_WIDTH);
            d.y = (int)(c.y * Constants.SERVER_GRID_HEIGHT);
            return d;
        }

        public static Vector2 PositionServerToClient(Camera camera, double x, double y, bool inverseForMe)
        {
            Vector2 retPos = new Vector2();
            // Server positions span 1080 by 1920 units and are flipped the same way as in
            // PositionClientToServer. For the normal player, x 540 and y 480 land halfway across
            // and three quarters of the way up the arena.
            float c_x = (float)x / Constants.SERVER_ARENA_WIDTH;
            float c_y = (float)y / Constants.SERVER_ARENA_HEIGHT;
            if (!inverseForMe)
            {
                c_y = 1.0f - c_y;
            }
            else
            {
                c_x = 1.0f - c_x;
            }
            retPos.x = leftArenaPos.x + (rightArenaPos.x - leftArenaPos.x) * c_x;
            retPos.y = bottomArenaPos.y + (topArenaPos.y - bottomArenaPos.y) * c_y;
            return retPos;
        }

        public static int GetActorTypeIndex(string sType)
        {
            return (int)GetActorTypeEnum(sType);
        }

        public static ActorType GetActorTypeEnum(string sType)
        {
            // Enum.Parse throws ArgumentException for a name that is not an ActorType member, and
            // matching is case-sensitive.
            return (ActorType)System.Enum.Parse(typeof(ActorType), sType);
        }

        /// <summary>
        /// Destroys the whole game object of each component, not just the component; a null array
        /// is ignored.
        /// </summary>
        public static void Destroy<T>(T[] arr) where T : MonoBehaviour
        {
            if (arr == null)
            {
                return;
            }
            foreach (T tr in arr)
            {
                UnityEngine.Object.DestroyObject(tr.gameObject);
            }
        }

        public static GameObject Instantiate(Transform to, GameObject prefab, bool scaleFromPrefab = false, bool setNameFromPrefab = false, bool posFromPrefab = false)
        {
            // SetParent keeps the world transform, then local scale and position are overwritten
            // as chosen; rotation stays as SetParent left it. Without setNameFromPrefab, Unity's
            // "(Clone)" suffix stays on the name.
            GameObject newObj = UnityEngine.Object.Instantiate(prefab);
            newObj.transform.SetParent(to);
            newObj.transform.localScale = scaleFromPrefab ? prefab.transform.localScale : Vector3.one;
            if( !posFromPrefab )
                newObj.transform.localPosition = Vector3.zero;
            else
                newObj.transform.localPosition = prefab.transform.localPosition;
                
            if (setNameFromPrefab)
            {
                newObj.name = prefab.name;
            }
            return newObj;
        }

        public static GameObject InstantiateNew(Transform to, string name = "")
        {
            GameObject newObj = new GameObject();
            newObj.transform.SetParent(to);
            newObj.transform.localScale = Vector3.one;
            newObj.transform.localPosition = Vector3.zero;
            if (name != null)
            {
                newObj.name = name;
            }
            return newObj;
        }

        public static void ResetUserId()
        {
            PlayerPrefs.DeleteKey("USER_ID");
        }

        /// <summary>
        /// GetString returns its empty default when the key is absent, so the first call creates an
        /// id and stores it. Later calls return the stored id until ResetUserId deletes the key.
        /// </summary>
        public static string GetUserId()
        {
            string userIdFromPref = PlayerPrefs.GetString("USER_ID");
            if (userIdFromPref != string.Empty)
            {
                return userIdFromPref;
            }

            userIdFromPref = CreateUdid();

            PlayerPrefs.SetString("USER_ID", userIdFromPref);
            return userIdFromPref;
        }

        public static string CreateUdid()
        {
            return udidCreator.CreateUdid();
        }
    }
}
