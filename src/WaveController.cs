/*
 * Builds one wave on the field from master data and tracks its live enemy objects. Initialize
 * takes pooled enemies or bosses, scales their data by the difficulty's life and experience rates
 * and the endless power rate, and places them under this object. ReleaseEnemy and ReleaseBoss hand
 * objects back, and once the wave is empty StageManager.ReleaseWave is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveController : MonoBehaviour
{
	/// <summary>
	/// ウィーブ再生に使用するプレハブの登録場所
	/// </summary>
	[SerializeField] private EnemyPool _enemyPool;
	[SerializeField] private BossPool[] _bossPools;
	/// <summary>
	/// Seconds StageManager waits after spawning this wave before spawning the next.
	/// </summary>
	private int _nextTime;

	private List<GameObject> _currentWaveEnemys = new List<GameObject>();

	public int NextTime{
		get { return _nextTime; }
	}

	/// <summary>
	/// 情報を受け取りウィーブを展開する
	/// <param name="waveid">展開するウィーブ</param>
	/// <param name="nexttime">次のウィーブを展開するまでの時間</param>
	/// <param name="endlesspowerrate">エンドレスモード用の敵命倍率</param>
	/// </summary>
	public void Initialize(int waveid, int nexttime, float endlesspowerrate, Master.WaveDifficultyInfo difficultyinfo)
	{
		// Without difficulty data nothing spawns, and NextTime keeps its previous value.
		if (difficultyinfo == null) {
			ACDebug.LogError("No Difficultyinfo");
			return;
		}
		_currentWaveEnemys.Clear();

		var allWaveEnemyData = Master.WaveEnemy.Instance.GetWaveEnemy(waveid);

		//各敵の情報を入力し、展開
		Master.EnemyInfo enemy = null;
		Master.EnemyInfo changedEnemy = null;

		foreach (var enemyInfo in allWaveEnemyData)
		{
			//ボスかどうか
			if (enemyInfo.isBoss == (int)Boss.BossType.BOSS_APPEARANCE)
			{
				Master.BossInfo bossInfo = Master.Boss.Instance.GetBoss(enemyInfo.EnemyId);
				enemy = Master.Enemy.Instance.GetEnemy(bossInfo.EnemyID);

				changedEnemy = new Master.EnemyInfo(enemy, difficultyinfo.LifeRate, difficultyinfo.ExpRate, endlesspowerrate);

				// Boss pools are indexed by EnemyID minus the boss table's lowest enemy id; for
				// example, a minimum of 100 and EnemyID 102 select _bossPools[2].
				var bossObj = _bossPools[bossInfo.EnemyID - Master.Boss.Instance.GetBossTableMinEnemyId()].GetInstance();
				bossObj.Key.transform.SetParent(gameObject.transform);
				Vector2 pos = Vector2.zero;
				pos.x = enemyInfo.PositionX;
				pos.y = enemyInfo.PositionY;
				bossObj.Key.transform.localPosition = pos;

				_currentWaveEnemys.Add(bossObj.Key);
				bossObj.Value.Initialize(bossInfo, changedEnemy, _bossPools[bossInfo.EnemyID - Master.Boss.Instance.GetBossTableMinEnemyId()].transform);

				continue;
			}

			//敵基礎データを収集
			enemy = Master.Enemy.Instance.GetEnemy(enemyInfo.EnemyId);
			//難易度に合わせてデータを変化
			changedEnemy = new Master.EnemyInfo(enemy, difficultyinfo.LifeRate, difficultyinfo.ExpRate, endlesspowerrate);
			//取得した敵の個数だけ、オブジェクトを推参
			var enemyObj = _enemyPool.GetInstance();

			enemyObj.Key.transform.parent = gameObject.transform;
			enemyObj.Key.transform.position = Vector3.zero;
			Vector2 posi = Vector2.zero;
			posi.x = enemyInfo.PositionX;
			posi.y = enemyInfo.PositionY;

			_currentWaveEnemys.Add (enemyObj.Key);

			//敵機にデータを転送し稼働開始
			enemyObj.Value.Initialize(changedEnemy, (int)(enemyInfo.Speed * difficultyinfo.SpeedRate), enemyInfo.AttackSpeed, transform, true);
			// The local position is applied only after Initialize, replacing the zero world
			// position set above.
			enemyObj.Key.transform.localPosition = posi;
		}

		_nextTime = nexttime;
	}

	/// <summary>
	/// 敵機の解放
	/// <param name="obj">解放する敵機</param>
	/// </summary>
	public void ReleaseEnemy(GameObject obj)
	{
		obj.transform.parent = _enemyPool.gameObject.transform;
		obj.SetActive(false);
		_currentWaveEnemys.Remove(obj);

		// Releasing the last tracked enemy releases the wave itself.
		if (_currentWaveEnemys.Count == 0) {
			SingletonMonoBehaviour<StageManager>.Instance.ReleaseWave(this);
		}
	}

	/// <summary>
	/// ボスの解放
	/// <param name="obj">解放するボス</param>
	/// </summary>
	public void ReleaseBoss(GameObject obj, Transform parent)
	{
		obj.transform.SetParent(parent);
		obj.SetActive(false);

		// A boss release empties the wave's whole list at once, so the wave is released even if
		// regular enemies were still tracked.
		_currentWaveEnemys.Clear();
		SingletonMonoBehaviour<StageManager>.Instance.ReleaseWave(this);
	}
}
