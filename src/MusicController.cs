/*
 * Keeps one music player alive across scene loads and changes the background track with fades.
 * Awake makes the first instance the shared one, keeps it between scenes and ensures it has an
 * AudioSource. ChangeMusic takes a clip name from its argument or from the loaded scene index,
 * then loads it from Resources under "Music/". If a different clip is playing, it fades that clip
 * out and the new one in; if nothing is playing, it starts the new clip quietly and fades it up.
 */
using UnityEngine;
using DG.Tweening;

public class MusicController : MonoBehaviour
{
	public GameObject goMusicController;
    public static MusicController instance;
	public AudioSource audioSource;

	void Awake ()
	{
        // The first instance becomes the shared one; a later one never replaces it and goes.
        if (instance == null) {
			instance = this;
		} else {
			Destroy (gameObject);
			return;
		}

		DontDestroyOnLoad (gameObject); // Make sure this gameobject stays between scenes... so the music doesn't reset!

		// The object's own AudioSource is used only when none is assigned in the Inspector. A new
		// source with looping defaults is created only when the object has none.
		if (audioSource == null) {
			audioSource = GetComponent<AudioSource> ();
			
			if (!audioSource) {
				audioSource = gameObject.AddComponent<AudioSource> ();
				audioSource.volume = 0.6f;
				audioSource.loop = true;
				audioSource.playOnAwake = false;
			}
		} 
	}
	
	/// <summary>
	/// An empty forceSong means the scene index chooses the track. Scenes 1, 5 and 6 play
	/// "tutorial", scene 2 plays "menuMusic", scene 0 plays "menuMusic" at volume 1, and any other
	/// scene plays "game" at 0.6. A forced song always plays at 0.6.
	/// </summary>
	public void ChangeMusic(string forceSong = "") {
		// Which Music to Play?
        string nextSong = (forceSong!=string.Empty) ? forceSong : "menuMusic";
		float volume = .6f;

        if (forceSong == string.Empty)
        {

            switch (Application.loadedLevel)
            {

                case 0:
                    volume = 1;
                    break;

                case 1:
                case 5:
                case 6:
                    nextSong = "tutorial";
                    break;

                case 2:
                    nextSong = "menuMusic";
                    break;

                default:
                    nextSong = "game";
                    break;

            }

        }

        if (audioSource.isPlaying)
        {
            // The clip's asset name is compared with the resource name, so asking for the track
            // already playing leaves it running without a restart.
            if (!audioSource.clip.name.Equals(nextSong))
            {

                // The swap happens in the completion callback, so the new clip starts only once
                // the old one has faded to silence after one second.
                audioSource.DOFade(0, 1.0f).OnComplete(() =>
                {
                    audioSource.Stop();
                    audioSource.clip = Resources.Load<AudioClip>("Music/" + nextSong);
                    audioSource.Play();
                    audioSource.DOFade(volume, 0.9f);
                });
            }
        }
        else
        {
            // Starting at 0.01 instead of the target volume lets the 0.9-second tween bring the
            // track in gradually.
            audioSource.volume = .01f;
            audioSource.clip = Resources.Load<AudioClip>("Music/" + nextSong);
            audioSource.Play();
            audioSource.DOFade(volume, 0.9f);
        }

	}
}
