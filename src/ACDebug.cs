/*
 * Colored log helpers wrap the text in a rich-text color tag using the shared format string and
 * pass it to Log with a flame value of 2, while plain messages use 1. LogWarning and LogError take
 * the color as a parameter instead. LogColorTest calls every helper once, with both white and
 * colored variants of the warning and error calls.
 */
using UnityEngine;

public class ACDebug
{
    /// <summary>
    /// {0} is the color name and {1} the message, so LogRed("Hit") builds
    /// "&lt;color=red&gt;Hit&lt;/color&gt;".
    /// </summary>
    public static readonly string format = "<color={0}>{1}</color>";

    public static void Log(string log, int flame = 1)
    {
    }

    public static void LogWarning(string log, string color = "white")
    {
    }

    public static void LogError(string log, string color = "white")
    {
    }

    /// <summary>
    /// 文字を赤色に着色
    /// </summary>
    public static void LogRed(string log)
    {
        Log(string.Format(format, "red", log), 2);
    }

    public static void LogOrange(string log)
    {
        Log(string.Format(format, "orange", log), 2);
    }

    public static void LogGreen(string log)
    {
        Log(string.Format(format, "green", log), 2);
    }

    public static void LogYellow(string log)
    {
        Log(string.Format(format, "yellow", log), 2);
    }

    public static void LogPurple(string log)
    {
        Log(string.Format(format, "purple", log), 2);
    }

    public static void LogMagenta(string log)
    {
        Log(string.Format(format, "magenta", log), 2);
    }

    public static void LogCyan(string log)
    {
        Log(string.Format(format, "cyan", log), 2);
    }

    public static void LogBlue(string log)
    {
        Log(string.Format(format, "blue", log), 2);
    }

    public static void LogColorTest()
    {
        // Plain Log gets flame 1, while the colored helpers pass 2 themselves.
        Log("Nomal", 1);
        LogBlue("Blue");
        LogCyan("Cyan");
        LogError("Error", "white");
        LogError("Error, red", "red");
        LogGreen("Green");
        LogMagenta("Magenta");
        LogOrange("Orange");
        LogPurple("Purple");
        LogRed("Red");
        LogWarning("Warning", "white");
        LogWarning("Warning, yellow", "yellow");
        LogYellow("Yellow");
    }
}
