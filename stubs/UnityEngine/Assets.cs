// Stand-in for the Unity engine: sound, animators, blank assets and UI state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder: the art and audio are missing.</summary>
    public class AudioClip : Object { }

    /// <summary>A blank placeholder: the art and audio are missing.</summary>
    public class Texture2D : Object { }

    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        /// <summary>A blank asset named after the last part of the path, the same one for each load.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            if (!loaded.TryGetValue((typeof(T), path), out Object asset))
                loaded[(typeof(T), path)] = asset = new T { name = path.Substring(path.LastIndexOf('/') + 1) };
            return (T)asset;
        }
    }

    /// <summary>The console is the speaker: each sound started writes a line naming its clip.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"[sound] {clip?.name}");
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Console.WriteLine($"[sound] {clip?.name}");
    }

    /// <summary>Keeps the state it was told to play and the parameters it was given.</summary>
    public class Animator : Behaviour
    {
        public string state;
        public Dictionary<int, object> parameters = new Dictionary<int, object>();

        public static int StringToHash(string name) => name.GetHashCode();
        public void Play(string stateName) => state = stateName;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}
