/*
 * Plays a VideoPlayer clip into the sibling RawImage. Each Play first stops the previous coroutine
 * and the player and optionally swaps the clip; a coroutine then prepares the clip, polling every
 * 0.1 s, shows the player's texture, starts playback, calls onPlayStart once and waits frame by
 * frame while the clip plays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace HyperCasual.CrossPromotion
{
    [RequireComponent(typeof(RawImage), typeof(VideoPlayer))]
    public class UIVideoPlayer : MonoBehaviour
    {
        private RawImage image;
        private VideoPlayer videoPlayer;
        private Coroutine currentCoroutine;
        private void Awake()
        {
            this.image = GetComponent<RawImage>();
            this.videoPlayer = GetComponent<VideoPlayer>();
        }

        private void Start()
        {
            // Resets any tint so video frames show with their own colours.
            image.color = Color.white;
        }

        public void Play()
        {
            Stop();
            this.currentCoroutine = StartCoroutine(PlayVideo());
        }

        public void Play(VideoClip clip, System.Action onPlayStart = null)
        {
            Stop();
            this.videoPlayer.clip = clip;
            this.currentCoroutine = StartCoroutine(PlayVideo(onPlayStart));
        }

        public void Stop()
        {
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }
            this.videoPlayer.Stop();
        }

        /// <summary>
        /// One shared wait object, reused by every poll instead of allocating a new one.
        /// </summary>
        private WaitForSeconds waitTime = new WaitForSeconds(0.1f);
        private IEnumerator PlayVideo(System.Action onPlayStart = null)
        {
            this.videoPlayer.Prepare();
            while (this.videoPlayer.isPrepared == false)
            {
                yield return waitTime;
            }
            
            this.image.texture = videoPlayer.texture;
            this.videoPlayer.Play();

            onPlayStart?.Invoke();

            while (videoPlayer.isPlaying)
            {
                yield return null;
            }
        }
    }
}
