// Stand-in for the Unity engine (not the real engine): the post-processing volume and profile.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : Object { }

    public class PostProcessVolume : MonoBehaviour
    {
        PostProcessProfile instance;

        public bool isGlobal { get; set; }
        public float blendDistance { get; set; }
        public PostProcessProfile sharedProfile { get; set; }
        /// <summary>The profile set on this volume, else the shared one.</summary>
        public PostProcessProfile profile { get => instance != null ? instance : sharedProfile; set => instance = value; }
    }
}
