// Stand-ins for the outside assets that the game's scripts call, each reduced to what they use:
// - UnityStandardAssets.ImageEffects.ColorCorrectionCurves: the camera's negative colour effect,
//   switched on and off (nothing is drawn here).
// - LetterboxCamera.ForceCameraRatio: the camera's letterbox, switched on (nothing is drawn here).
// - VisualizerScript: the music visualizer, told which AudioSource to follow.
// - MoPubAndroid: the ad service; a rewarded video is only said to be asked for.
// - Lib.RapidSheetData: the sheet-data library's RSDObject mark and its example reader component.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ColorCorrectionCurves : MonoBehaviour
    {
    }
}

namespace LetterboxCamera
{
    public class ForceCameraRatio : MonoBehaviour
    {
    }
}

namespace Lib.RapidSheetData
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct)]
    public class RSDObject : System.Attribute
    {
    }
}

namespace Lib.RapidSheetData.Examples
{
    public class RapidSheetDataExample : MonoBehaviour
    {
    }
}

public class VisualizerScript : MonoBehaviour
{
    public AudioSource m_audioSource;
}

public static class MoPubAndroid
{
    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        System.Console.WriteLine("MoPub: rewarded video asked for " + adUnitId);
    }
}
