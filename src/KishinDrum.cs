/*
 * Splits a maximum HP into descending thresholds across the lightning points, then reports which
 * points are active for a given HP. Initialize must run first so each point has its threshold.
 * GetPositions starts any point whose threshold has been reached and returns position and layer
 * data for every point that is playing or has just started.
 */
using System.Collections.Generic;
using UnityEngine;

public class KishinDrum : MonoBehaviour
{
    [SerializeField]
    LightningPoint[] _points = default;

    public void Initialize(int maxhp)
    {
        int i = 0;
        foreach (var point in _points)
        {
            // Integer division happens before the multiply. For example, maxhp 100 with 4 points
            // gives 25 per step, so the thresholds are 100, 75, 50 and 25. With maxhp 10 and 3
            // points the step is 3, so the thresholds are 9, 6 and 3.
            point.Initialize(maxhp / _points.Length * (_points.Length - i));
            i++;
        }
    }


    public List<DrumInfo> GetPositions(int hp)
    {
        var rt = new List<DrumInfo>();
        foreach (var point in _points)
        {
            var info = new DrumInfo(point.transform.position, point.StartLayer, point.EndLayer, point.SwithLayerTime);
            // A point that is already playing is included without checking its threshold again.
            if (point.isPlay())
            {
                rt.Add(info);
                continue;
            }
            if (point.Invocation(hp))
            {
                rt.Add(info);
                continue;
            }
        }
        return rt;
    }

    public class DrumInfo
    {
        public Vector3 _position;
        public int _startLayer;
        public int _endLayer;
        public float _swithLayerTime;


        public DrumInfo(Vector3 position, int startlayer, int endlayer, float swithlayertime)
        {
            _position = position;
            _startLayer = startlayer;
            _endLayer = endlayer;
            _swithLayerTime = swithlayertime;
        }
    }
}
