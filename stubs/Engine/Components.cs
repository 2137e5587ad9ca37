// Stands in for Unity's AudioSource (silent: only tracks whether it is playing) and CanvasGroup.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool playing;
        float startedAt;

        /// <summary>True after Play until Stop; a clip that does not loop ends after its length in game time.</summary>
        public bool isPlaying => playing && (loop || clip == null || Time.time - startedAt < clip.length);

        public void Play() { playing = clip != null; startedAt = Time.time; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        /// <summary>Walks this object and its parents' enabled groups (stopping at ignoreParentGroups).</summary>
        internal static bool Allows(Transform t, bool forInteraction)
        {
            for (; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (forInteraction ? !g.interactable : !g.blocksRaycasts) return false;
                if (g.ignoreParentGroups) return true;
            }
            return true;
        }
    }
}
