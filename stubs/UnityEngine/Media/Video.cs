// Stand-in for Unity's UnityEngine.Video: VideoPlayer and VideoClip; prepares at once and plays for the clip's length, no frames decoded (engine not rebuilt; see README "Stand-ins").
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public class VideoClip : Object
    {
        public double length = 15.0;
        public uint width = 640;
        public uint height = 360;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoSource source;
        public VideoClip clip;
        public string url = "";
        public bool isLooping;
        public bool playOnAwake = true;
        public VideoRenderMode renderMode;
        public RenderTexture targetTexture;
        public event EventHandler prepareCompleted;
        public Texture texture { get; private set; }
        bool playing;
        float startTime;

        bool HasSource => source == VideoSource.Url ? !string.IsNullOrEmpty(url) : clip != null;
        double Length => source == VideoSource.VideoClip && clip != null ? clip.length : 0.0;

        public bool isPrepared => texture != null;
        /// <summary>Makes the output texture (the clip's size) straight away.</summary>
        public void Prepare()
        {
            if (isPrepared || !HasSource) return;
            texture = targetTexture != null ? targetTexture : new RenderTexture((int)(clip != null ? clip.width : 640), (int)(clip != null ? clip.height : 360), 0);
            prepareCompleted?.Invoke(this);
        }
        public void Play()
        {
            Prepare();
            if (!isPrepared) return;
            playing = true;
            startTime = Time.time;
        }
        public void Pause() => playing = false;
        public void Stop() { playing = false; texture = null; }
        /// <summary>True from Play until Stop, or until the clip's length passed when not looping.</summary>
        public bool isPlaying => playing && (isLooping || Time.time - startTime < Length);
        public double time => playing ? Time.time - startTime : 0.0;
    }
}
