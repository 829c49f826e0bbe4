// Stand-in for UnityEngine's built-in components (Camera, Renderer, MeshRenderer, SpriteRenderer, Animator,
// AudioSource, ParticleSystem, Rigidbody): plain state holders; nothing is drawn, played or simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;

        // The enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Runtime.FindObjects<Camera>())
                    if (c.enabled && c.gameObject.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        float Scale { get { return Screen.height / (2f * orthographicSize); } }

        // A plain orthographic mapping: world x,y around the camera position, origin at the screen centre.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * Scale + Screen.width / 2f, (p.y - c.y) * Scale + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / Scale + c.x, (p.y - Screen.height / 2f) / Scale + c.y, c.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.rotation * Vector3.forward); }
    }

    public class Renderer : Component
    {
        Material instance;

        // The renderer's own material, made on the first read.
        public Material material
        {
            get
            {
                if (instance == null)
                    instance = new Material(Shader.Find("Standard"));
                return instance;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController;

        public void SetInteger(string name, int value) { integers[name] = value; }
        public int GetInteger(string name) { return integers.TryGetValue(name, out int v) ? v : 0; }
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Rigidbody : Component
    {
        // No physics is simulated: the force is taken and nothing moves.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
        }
    }
}
