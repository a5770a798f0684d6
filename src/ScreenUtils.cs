/*
 * Classifies the screen shape as an AspectRatio from its long side divided by its short side, so
 * portrait and landscape give the same result. BaseResolution pairs such a ratio with a width and
 * a height.
 */
using UnityEngine;

public class ScreenUtils
{
    [System.Serializable]
    public class BaseResolution
    {
        public AspectRatio m_aspectRatio;
        public int m_width;
        public int m_height;
    }

    [System.Serializable]
    public enum AspectRatio
    {
        RATIO_4_3 = 0,
        RATIO_3_2,
        RATIO_16_10,
        RATIO_15_9,
        RATIO_16_9
    }

    //Find the Aspect Ratio of the current device
    public static AspectRatio GetAspectRatio()
    {
        AspectRatio aspectRatio = AspectRatio.RATIO_3_2;

        float width = Screen.width;
        float height = Screen.height;

        if (width > height)
        {
            width = Screen.height;
            height = Screen.width;
        }

        // 1024x768 gives about 1.333, which maps to 4:3; 960x640 gives exactly 1.5, which maps to
        // 3:2.
        float aspectRatioF = height / width;

        if (aspectRatioF < 1.5f)
        {
            aspectRatio = AspectRatio.RATIO_4_3;
        }
        else if (aspectRatioF > 1.5f)
        {
            // Only a ratio equal to 1.6f selects 16:10, as with 1280x800. 800x480 gives about
            // 1.667 and maps to 15:9, and 1920x1080 gives about 1.778 and maps to 16:9.
            if (aspectRatioF == 1.6f)
            {
                aspectRatio = AspectRatio.RATIO_16_10;
            }
            else if (aspectRatioF < 1.71f)
            {
                aspectRatio = AspectRatio.RATIO_15_9;
            }
            else
            {
                aspectRatio = AspectRatio.RATIO_16_9;
            }
        }
        else
        {
            aspectRatio = AspectRatio.RATIO_3_2;
        }

        return aspectRatio;
    }
}
