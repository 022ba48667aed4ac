// Stand-in for the Unity engine: camera, sound and sprite components (nothing is drawn or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public static Camera main
        {
            get { return Array.Find(FindObjectsOfType<Camera>(), camera => camera.CompareTag("MainCamera")); }
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 d = point - transform.position;
            return new Vector3((d.x / (orthographicSize * aspect) + 1) * Screen.width / 2, (d.y / orthographicSize + 1) * Screen.height / 2, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (point.x * 2 / Screen.width - 1) * orthographicSize * aspect, c.y + (point.y * 2 / Screen.height - 1) * orthographicSize, c.z + point.z);
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1;

        public float pitch { get; set; } = 1;

        public bool isPlaying { get; private set; }

        // The clips played so far: the stand-in's record of the sounds.
        public List<AudioClip> PlayedOneShots { get; } = new List<AudioClip>();

        /// <summary>
        /// Only sets isPlaying; Unity's Play starts the source's clip.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Here the clip is only added to PlayedOneShots; Unity's AudioSource plays it.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            PlayedOneShots.Add(clip);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
    }
}
