// Stand-in for the maker's EduUtils library, namespace EduUtils.Visual: a sequence showing one
// child at a time, particle effects that report when done, and serializable arrays of arrays.
using System;
using System.Linq;
using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>Shows one of its child GameObjects at a time, child 0 until told otherwise.</summary>
    public class ObjectSequence : MonoBehaviour
    {
        uint current;

        public GameObject[] children => transform.children.Select(t => t.gameObject).ToArray();
        public uint CurrentChildIndex => current;
        public GameObject CurrentChild => children[current];

        void Awake()
        {
            if (transform.childCount > 0) setCurrentChildIndex(current);
        }

        public void setCurrentChildIndex(int index) => setCurrentChildIndex((uint)index);

        public void setCurrentChildIndex(uint index)
        {
            GameObject[] all = children;
            GameObject shown = all[index];
            current = index;
            foreach (GameObject child in all) child.SetActive(child == shown);
        }
    }

    public class ParticleSystemEvent : MonoBehaviour
    {
        public delegate void ParticlySystemDoneDelegate(ParticleSystemEvent target);
        public event ParticlySystemDoneDelegate ParticleSystemDone;

        protected void RaiseParticleSystemDone() => ParticleSystemDone?.Invoke(this);
    }

    /// <summary>An effect: after its duration it reports done and removes itself.</summary>
    public class ParticleSystemCleaner : ParticleSystemEvent
    {
        public float duration = 1f;

        void Start() => Invoke(nameof(Done), duration);

        void Done()
        {
            RaiseParticleSystemDone();
            Destroy(gameObject);
        }
    }

    [Serializable]
    public class MultiDimensionalSpriteArray
    {
        public ObjectSequence[] elements;
        public ObjectSequence this[int index] => elements[index];
        public int Length => elements.Length;
    }

    [Serializable]
    public class MultiDimensionalGameObjectArray
    {
        public GameObject[] elements;
        public GameObject this[int index] => elements[index];
        public int Length => elements.Length;
    }

    [Serializable]
    public class MultiDimensionalAudioClipArray
    {
        public AudioClip[] elements;
        public AudioClip this[int index] => elements[index];
        public int Length => elements.Length;
    }
}

namespace EduUtils.Visual.Animation { }
namespace EduUtils.Visual.Transition { }
