// Stand-in for Unity's UnityEngine.iOS namespace (imported by the notification code; nothing in it is called).
namespace UnityEngine.iOS
{
    public enum DeviceGeneration { Unknown }
}
