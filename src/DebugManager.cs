using UnityEngine;

public class DebugManager : SingletonMonoBehaviour<DebugManager>
{
    [SerializeField] public bool isRuntimeLog;
    [SerializeField] private DebugCanvasController debugCanvas;
    [SerializeField] public bool isAutoShot;
    [SerializeField] public bool isNovelSkipButton;

    /// <summary> デバッグメニューのステータスを管理する </summary>
    [SerializeField] public DebugMenuStatus menuStatus = DebugMenuStatus.CLOSE;

    /// <summary>
    /// Most log rows DebugCanvasController keeps. The 0 to 100 range matches the slider's times-100
    /// scaling.
    /// </summary>
    [SerializeField, Range(0, 100)] public int logMaxCount = 30;

    protected override void Awake()
    {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
        base.Awake();
#else
        // The debug tools are left out of a release build.
        Destroy(gameObject);
#endif
    }

    /// <summary>
    /// Forwards to the canvas, which adds a row and drops the oldest past logMaxCount.
    /// </summary>
    public void Log(string log)
    {
        debugCanvas.CreateDebugLog(log);
    }

    private void Update()
    {

    }

}
