// Stand-in for the Prime31 TransitionKit screen-transition library: a transition waits its time
// and then loads its next scene. Nothing is drawn.
using System.Collections;
using UnityEngine;

namespace Prime31.TransitionKit
{
    public interface TransitionKitDelegate
    {
        IEnumerator onScreenObscured(TransitionKit transitionKit);
    }

    public class TransitionKit : MonoBehaviour
    {
        private static TransitionKit kit;

        /// <summary>Made on first use and kept across scenes.</summary>
        public static TransitionKit instance
        {
            get
            {
                if (!kit)
                {
                    GameObject go = new GameObject("TransitionKit");
                    DontDestroyOnLoad(go);
                    kit = go.AddComponent<TransitionKit>();
                }
                return kit;
            }
        }

        public void transitionWithDelegate(TransitionKitDelegate transitionKitDelegate)
        {
            StartCoroutine(transitionKitDelegate.onScreenObscured(this));
        }
    }

    public class RippleTransition : TransitionKitDelegate
    {
        public int nextScene = -1;
        /// <summary>
        /// amplitude and speed are never read: this stub draws nothing and only waits duration
        /// before loading nextScene, whereas TransitionKit's ripple uses them to draw its effect.
        /// </summary>
        public float duration = 0.5f, amplitude = 100, speed = 50;

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            yield return new WaitForSeconds(duration);
            if (nextScene >= 0) Application.LoadLevel(nextScene);
        }
    }

    public class FadeTransition : TransitionKitDelegate
    {
        public int nextScene = -1;
        public float duration = 0.5f, fadedDelay;
        public Color fadeToColor = Color.black;

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            yield return new WaitForSeconds(duration + fadedDelay);
            if (nextScene >= 0) Application.LoadLevel(nextScene);
        }
    }
}
