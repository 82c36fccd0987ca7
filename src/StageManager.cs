/*
 * Schedules the enemy waves for the current stage. StartWave resets state and fills a queue: a
 * normal stage gets every type-1 wave in order plus type-2 waves inserted by chance, while a stage
 * with Difficulty 5 gets a stock of waves drawn from the endless stage data. Update activates the
 * next queued wave whenever the last spawned wave's NextTime has elapsed, tops up and ramps the
 * endless queue, and hands boss waves to the game state machine instead of spawning them.
 * WaveController calls ReleaseWave when a wave empties, which can spawn the next wave early. The
 * stage is declared clear in Update once both the queue and the active list are empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Master;

public class StageManager : SingletonMonoBehaviour<StageManager>
{
    /// <summary>
    /// Update, NextWave and ReleaseWave treat wave IDs above this value as boss waves.
    /// </summary>
    public const int BOSS_STAGE_NUMBER = 500;
    public static class StageType { public const int ENDLESS = 20; }  // エンドレスモードのステージID
    /// <summary>
    /// 接敵時に与えるダメージ数
    /// </summary>
    [SerializeField] private int _collisionDamage;
    /// <summary>
    /// エンドレスモード開始時のストック（抽選対象に含めるウィーブ数）
    /// </summary>
    [SerializeField] private int _endlessStartStock;
    /// <summary>
    /// エンドレスモード中のストック
    /// </summary>
    [SerializeField] private int _endlessStock;
    /// <summary>
    /// In endless mode, whenever fewer than this many waves remain queued, Update adds
    /// _endlessStock more.
    /// </summary>
    [SerializeField] private int _prepareCount;
    /// <summary>
    /// ウィーブ再生に使用するプレハブの登録場所
    /// </summary>
    [SerializeField] private EnemyPool _enemyPool;
    /// <summary>
    /// フィールド上に存在するWaveControllerを順に記録
    /// </summary>
    [SerializeField] private List<WaveController> _waveList;
    /// <summary>
    /// ボス用Pool
    /// </summary>
    [SerializeField] private List<BossPool> _bossPool;

    /// <summary>
    /// 開始ステージのマスタデータ
    /// </summary>
    private Master.StageInfo _nowStageInfo;
    /// <summary>
    /// 最後に生成されたウィーブ
    /// </summary>
    private WaveController _currentLastWave = null;
    /// <summary>
    /// Queue of waves still to spawn; index 0 is always the next one, and NextWave removes it once
    /// it is used.
    /// </summary>
    private List<Master.WaveInfo> _waveDataList= new List<Master.WaveInfo>();
    /// <summary>
    /// Waves currently on the field; ReleaseWave removes them as they empty.
    /// </summary>
    private List<WaveController> _currentWaveList = new List<WaveController>();
    private Master.WaveDifficultyInfo _waveDifficultyInfo;

    /// <summary>
    /// エンドレス用データ
    /// </summary>
    private EndlessData _endlessData;

    /// <summary>
    /// Scaled seconds since the last spawn attempt, compared against the last wave's NextTime.
    /// </summary>
    private float _currentTime;
    /// <summary>
    /// Set when a boss wave spawns; it blocks NextWave until the last spawned wave is released.
    /// </summary>
    private bool _isBossStage;
    /// <summary>
    /// ボスの歯抜け処理用
    /// </summary>
    private bool _isStartBoss;

    [Header("Debug")]
    [SerializeField] private bool _debug;

    public int CollisionDamage
    {
        get { return _collisionDamage; }
    }

    private void Update() {
        // Does nothing until NextWave has spawned at least one wave, and nothing while game time
        // is stopped.
        if ((_currentLastWave == null) || (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)) {
            return;
        }
        // With the queue empty, Update waits here until every active wave has been released, then
        // sets the clear state.
        if (_waveDataList.Count == 0) {
            if (_currentWaveList.Count == 0) {
                // クリア
                SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.RESULT_CLEAR_PRODUCT);
            }
            return;
        }
        // A boss wave at the front is never spawned from here; once the field is empty the state
        // machine is told to show the boss, and _isStartBoss limits that to once.
        if (_waveDataList[0].WaveId > BOSS_STAGE_NUMBER) {
            // ボス生成
            if (_currentWaveList.Count == 0 && !_isStartBoss) {
                // 病魔のボスなら
                if (_nowStageInfo.MapType == 5) {
                    // 病魔ボスの最後の通常湧き終了後、hpカウントの開始
                    if (_waveDataList.Count == 1) {
                        // For MapType 5, the boss wave that is the only queued entry uses
                        // BOSS_APPEARANCE_UI, while earlier boss waves use BOSS_NOMAL_APPEARANCE.
                        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_APPEARANCE_UI);
                    }
                    // それ以外
                    else {
                        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_NOMAL_APPEARANCE);
                    }
                }
                // 病魔ボス以外
                else {
                    SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_APPEARANCE_UI);
                }

                _isStartBoss = true;
            }
            return;
        }

        // Endless ramp: after UpInterval spawned waves, the range grows by RangeValue and the
        // power rate by PowerRateValue, each capped; for example, range 10 with RangeValue 5 and a
        // maximum of 12 becomes 12.
        if (_endlessData != null)
        {
            //ウィーブ数を数え、一定数以上なら強さを上げる
            if (_endlessData._currentWaveCount >= _endlessData._master.UpInterval)
            {
                //直近出たウィーブから多少の強さまで範囲を広げる
                _endlessData._currentRange += _endlessData._master.RangeValue;
                //ただし、MAX値以上には増えない
                if (_endlessData._currentRange > _endlessData._maxWaveNumber)
                {
                    _endlessData._currentRange = _endlessData._maxWaveNumber;
                }

                //ウィーブの強さ倍率を上げる
                _endlessData._currentPowerRate += _endlessData._master.PowerRateValue;
                //ただし、MAX値以上にはならない
                if (_endlessData._currentPowerRate > _endlessData._master.MaxPowerRate)
                {
                    _endlessData._currentPowerRate = _endlessData._master.MaxPowerRate;
                }

                _endlessData._currentWaveCount = 0;
            }
            //ウィーブのストック数を規定量保持する
            if (_prepareCount > _waveDataList.Count)
            {
                // For example, with _prepareCount 3 and 2 waves queued, _endlessStock more waves
                // are drawn.
                AddWave(_endlessStock);
            }
        }

        _currentTime += Time.deltaTime;
        // NextTime is read from the most recently spawned wave, so the next wave arrives after
        // that many seconds even if earlier enemies remain.
        if (_currentTime > _currentLastWave.NextTime) {
            NextWave();
        }
    }

    /// <summary>
    /// ウィーブ抽選開始
    /// ゲームコントローラから呼ばれる
    /// </summary>
    public void StartWave()
    {
        // Both lists and both boss flags are cleared before reloading, so a restart does not
        // inherit the queue.
        _waveDataList.Clear();
        _currentWaveList.Clear();
        _isBossStage = false;
        _isStartBoss = false;

        //ステージ情報から使用ウィーブを抜き出してくる
        GetWaves();

        // When _debug is set, the loaded waves are not started, the same as when the list is
        // empty.
        if (_debug || _waveDataList.Count <= 0)
        {
            ACDebug.LogError("NO WAVE!!!");
            return;
        }
        // 通常のウィーブ
        if (_waveDataList[0].WaveId < BOSS_STAGE_NUMBER)
        {
            // A normal first wave spawns immediately, which gives Update a _currentLastWave to
            // time against.
            NextWave();
        }
        // ボスウィーブ
        else
        {
            SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_NOMAL_APPEARANCE);
        }
    }

    /// <summary>
    /// ウィーブデータを読み込む
    /// </summary>
    private void GetWaves()
    {
        _nowStageInfo = Stage.Instance.GetStage(SingletonMonoBehaviour<GameManager>.Instance.StageID);

        ACDebug.LogMagenta("StageID : " + _nowStageInfo.ID + ",  Name : " + _nowStageInfo.Name);

        // Difficulty 5 selects the endless branch below.
        if (_nowStageInfo.Difficulty != 5){
            List<Master.WaveInfo> allWaveData = Wave.Instance.GetWave(_nowStageInfo.ID);
            _waveDifficultyInfo = WaveDifficulty.Instance.GetWaveDifficulty(_nowStageInfo.Difficulty);

            string showDebugstr = string.Empty;
            foreach (var waveinfo in allWaveData)
            {
                showDebugstr += waveinfo.WaveId + ", ";
                switch (waveinfo.WaveType)
                {
                    // Type 1 waves keep master order; type 2 waves appear only if the random draw
                    // succeeds.
                    case 1:
                        _waveDataList.Add(waveinfo);
                        break;
                    case 2:
                        // 乱数
                        int randam = Random.Range(0, 100);
                        // AppearanceRate acts as a fraction: 0.3 accepts draws 0 to 29, which is
                        // 30 of the 100 possible values.
                        if (randam < waveinfo.AppearanceRate * 100)
                        {
                            // The wave is inserted at the middle of the waves collected so far;
                            // for example, with 5 queued it goes to index 2, ahead of later type-1
                            // waves.
                            int centerposi = _waveDataList.Count / 2;
                            _waveDataList.Insert(centerposi , waveinfo);
                        }
                        break;


                }
            }

            ACDebug.LogMagenta("WaveID : " + showDebugstr);
        }
        else {
            /// エンドレスモード用
            var endlessData = Master.EndlessStage.Instance.GetStage();

            _waveDifficultyInfo = WaveDifficulty.Instance.GetWaveDifficulty(_nowStageInfo.Difficulty);

            _endlessData = new EndlessData();
            _endlessData._master = endlessData;
            // This caps how far _currentRange can grow during the ramp.
            _endlessData._maxWaveNumber = Wave.Instance.GetWaveNumber(_nowStageInfo.ID);
            _endlessData._currentRange = endlessData.Range;
            // The power rate starts at 1, the same multiplier that normal stages pass.
            _endlessData._currentPowerRate = 1f;
            _endlessData._currentWaveCount = 0;

            AddWave(_endlessStartStock);
        }
    }

    /// <summary>
    /// Draws addstock waves from the endless stage, passing 0 and _currentRange; null results are
    /// retried without counting, so the loop ends only after addstock waves are added. It requires
    /// _endlessData to be set.
    /// </summary>
    public void AddWave(int addstock) {        
        int count = 0;
        while (addstock > count)
        {
            var waveInfo = Master.Wave.Instance.GetWave(_endlessData._master.StageID, 0, _endlessData._currentRange);
            if (waveInfo != null)
            {
                _waveDataList.Add(waveInfo);
                count++;
            }
        }
    }

    /// <summary>
    /// 次のウィーブを生成
    /// </summary>
    private void NextWave() {
        // No wave spawns while a boss wave is out or while the queue is empty.
        if (_waveDataList.Count <= 0 || _isBossStage) {
            return;
        }

        // ウィーブ再生前に不要なリソースを破棄する
        Resources.UnloadUnusedAssets();

        // The timer resets even if no free controller is found below, so the next attempt waits
        // another NextTime.
        _currentTime = 0f;
        //発動準備中のウェーブを探し出す
        var nextWave = null as WaveController;
        // Picks the last inactive controller in _waveList; an active controller is still running a
        // wave.
        foreach (var loopWave in _waveList) {
            if (loopWave.gameObject.activeSelf)
            {
                continue;
            }
            nextWave = loopWave;
        }

        if (nextWave == null) {
            return;
        }

        //探し出したウェーブを有効化する
        nextWave.gameObject.SetActive(true);
        // Endless waves use the current power rate and count toward the next ramp.
        if (_endlessData != null)
        {
            nextWave.Initialize(_waveDataList[0].WaveId, _waveDataList[0].AppearanceTime, _endlessData._currentPowerRate, _waveDifficultyInfo);
            _endlessData._currentWaveCount++;
        }
        else {
            nextWave.Initialize(_waveDataList[0].WaveId, _waveDataList[0].AppearanceTime, 1f, _waveDifficultyInfo);
        }
        _currentWaveList.Add(nextWave);

        // 生成したウィーブを覚える
        _currentLastWave = nextWave;

        // A spawned boss wave blocks further spawns until ReleaseWave clears the flag.
        if (_waveDataList[0].WaveId > BOSS_STAGE_NUMBER) {
            _isBossStage = true;
        }

        // The entry is removed only after use, so index 0 above referred to the wave just spawned.
        _waveDataList.RemoveAt(0);
    }

    /// <summary>
    /// ウィーブの開放
    /// <param name="wave">開放するウィーブ</param>
    /// </summary>
    public void ReleaseWave(WaveController wave) {
        wave.gameObject.SetActive(false);
        _currentWaveList.Remove(wave);

        // Only releasing the most recently spawned wave, with more waves queued, can advance the
        // queue; other releases just leave the active list.
        if (_currentLastWave != wave || _waveDataList.Count <= 0) {
            return;
        }

        // Releasing the boss wave reopens spawning and allows a later boss wave to be announced.
        if (_isBossStage) {
            _isBossStage = false;
            _isStartBoss = false;
        }

        // A following boss wave is left for Update to announce once the field is empty.
        if (_waveDataList[0].WaveId > BOSS_STAGE_NUMBER) {
            return;
        }

        // Otherwise the next normal wave spawns at once instead of waiting out NextTime.
        NextWave();
    }

    /// <summary>
    /// ボスを倒されたときに次のウィーブを出す
    /// </summary>
    public void SetBossNextWave () {
        // Spawns from the head of the queue, subject to the checks in NextWave.
        NextWave();
    }

    /// <summary>
    /// Enemyの再稼働
    /// </summary>
    public void ReStartGameTime()
    {
        // Resumes every active enemy and every active boss in every boss pool, mirroring
        // StopGameTime.
        List<Enemy> enemies = _enemyPool.GetActiveClassList();
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].ReStartGameTime();
        }

        // ボスも
        for (int i = 0; i < _bossPool.Count; i ++) {
            List<Boss> bosss = _bossPool[i].GetActiveClassList();

            for (int j = 0; j < bosss.Count; j ++) {
                bosss[j].ReStartGameTime();
            }
        }
    }

    /// <summary>
    /// 登録したEnemyの待機処理
    /// </summary>
    /// <param name="isContinue">Is continue.</param>
    public void StopGameTime(bool isContinue)
    {
        // isContinue is passed unchanged to each active enemy and boss.
        List<Enemy> enemies = _enemyPool.GetActiveClassList();
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].StopGameTime(isContinue);
        }

        // ボスも
        for (int i = 0; i < _bossPool.Count; i ++) {
            List<Boss> bosss = _bossPool[i].GetActiveClassList();

            for (int j = 0; j < bosss.Count; j ++) {
                bosss[j].StopGameTime(isContinue);
            }
        }
    }

    /// <summary>
    /// エンドレスモード用のデータクラス
    /// </summary>
    public class EndlessData
    {
        public Master.EndlessStageInfo _master;　      //エンドレスモード用ステージマスタデータ
        public int _maxWaveNumber;                    //ステージに登録されたウィーブ数
        public int _currentRange;               //一時的な登録ウィーブの上限値を保持する
        public float _currentPowerRate;         //増加後ウィーブの強さ
        public int _currentWaveCount;           //出現から強くなるまでの出現数を保持する
    }
}
