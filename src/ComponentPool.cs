/*
 * Keeps a reusable set of instances of one prefab and hands out the component T each one carries.
 * pooledObjectList is the serialized list that counts against maxCount and is trimmed toward
 * prepareCount, while pooledObjectDic pairs each object with its T and is what GetInstance and
 * GetActiveClassList search. Awake rebuilds the dictionary from the list, and afterwards only
 * GetInstance and RemoveObject keep the two in step. While the pool is enabled, a coroutine trims
 * idle objects every interval seconds. GetComponetPool finds or creates the pool for a prefab and
 * keeps new pools on one shared holder GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 指定したクラスのためのプールクラス.
/// プレハブにアタッチしていること前提
/// </summary>
public class ComponentPool<T> : MonoBehaviour where T : Component
{
    public GameObject prefabObject;
    public T prefabComponent;
    public int prepareCount;
    /// <summary>
    /// Cap on pooledObjectList.Count; once it is reached, GetInstance returns a (null, null) pair
    /// instead of instantiating.
    /// </summary>
    public int maxCount = 100;

    [SerializeField] int interval = 1;          // 削除頻度(秒)

    [SerializeField] List<GameObject> pooledObjectList = new List<GameObject>();    // プーリングしたGameObjectのリスト
    Dictionary<GameObject, T> pooledObjectDic = new Dictionary<GameObject, T>();    // プーリングしたGameObjectとComponent

    /// <summary>
    /// 参照を持っているときは取得しておく
    /// </summary>
    void Awake()
    {
        if ( pooledObjectList != null )
        {
            foreach ( var obj in pooledObjectList )
            {
                // Entries without a T stay in the list but not in the dictionary, so they count
                // toward maxCount yet are never handed out.
                var component = obj.GetComponent<T>();
                if ( component == null )
                    continue;
                
                pooledObjectDic.Add( obj, component );
            }
        }

        if ( prefabObject != null )
            prefabComponent = prefabObject.GetComponent<T>();
    }

    void OnEnable()
    {
        if ( interval > 0)
            StartCoroutine( RemoveObjectCheck() );
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    
    public void OnDestroy()
    {
        if ( poolAttachedObject == null )
            return;

        // When the holder carries just one pool of type T, the static reference is dropped, so the
        // next GetComponetPool call looks the holder up again.
        if ( poolAttachedObject.GetComponents<ComponentPool<T>>().Length == 1 )
            poolAttachedObject = null;

        // Active objects still in use are destroyed too; the list is emptied while the dictionary
        // keeps its destroyed keys.
        foreach ( var obj in pooledObjectDic )
        {
            Destroy( obj.Key );
        }

        pooledObjectList.Clear();
    }

    /// <summary>
    /// 何秒毎に待機中のオブジェクトをチェックするか
    /// </summary>
    public int Interval
    {
        set
        {
            if ( interval != value )
            {
                interval = value;
                StopAllCoroutines();

                if ( interval > 0 )
                    StartCoroutine( RemoveObjectCheck() );
            }
        }
        get { return interval; }
    }

    /// <summary>
    /// オブジェクトを取得
    /// </summary>
    public virtual KeyValuePair<GameObject, T> GetInstance()
    {
        return GetInstance( transform );
    }

    /// <summary>
    /// オブジェクトを取得
    /// </summary>
    public KeyValuePair<GameObject, T> GetInstance( Transform parent )
    {
        // nullになっているやつを消す
        var pairList = new List<GameObject>();
        // Unity's overloaded == makes a destroyed GameObject equal null, so objects destroyed
        // elsewhere are dropped from both collections before any reuse.
        foreach ( var pair in pooledObjectDic )
        {
            if ( pair.Key != null )
                continue;

            pairList.Add( pair.Key );          // foreach中に要素を消すと怒られるため、消す用の配列に格納する
        }

        foreach ( var pair in pairList )
        {
            pooledObjectList.Remove( pair );
            pooledObjectDic.Remove( pair );
        }

        // The first inactive object found is reactivated and returned; a new instance is made only
        // when every pooled object is active.
        foreach ( var pair in pooledObjectDic )
        {    
            if( !pair.Key.activeSelf )
            {
                pair.Key.SetActive( true );
                return pair;
            }
            
        }

        if ( pooledObjectList.Count < maxCount )
        {
            // 新しく作る
            var obj = Instantiate( prefabObject, parent );
            // The overload without arguments parents new copies to the pool's own transform.
            obj.gameObject.SetActive( true );

            //アタッチされていなければアタッチする
            var component = obj.GetComponent<T>();
            if ( component == null )
            {
                component = obj.AddComponent<T>();
                component = prefabComponent;
            }

            pooledObjectDic.Add( obj, component );
            pooledObjectList.Add( obj );

            return new KeyValuePair<GameObject, T>( obj, component );
        }

        return new KeyValuePair<GameObject, T>( null, null );
    }

    /// <summary>
    /// 不要なオブジェクトの破棄を行うコルーチン
    /// </summary>
    IEnumerator RemoveObjectCheck()
    {
        for ( ;; )
        {
            RemoveObject( prepareCount );
            yield return new WaitForSeconds( interval );
        }
    }

    /// <summary>
    /// 余ったオブジェクトの削除
    /// </summary>
    /// <param name="max">最低でも確保するオブジェクトの数</param>
    public void RemoveObject( int max )
    {
        // Example: 5 pooled objects with max 2 give rest 3, so up to 3 inactive or destroyed
        // objects are removed in list order; active ones are skipped, so the count can stay above
        // max.
        if ( pooledObjectList.Count > max )
        {
            // 削除できるオブジェクトの数
            int rest = pooledObjectList.Count - max;
            
            foreach ( var obj in pooledObjectList.ToArray() )
            {
                if ( rest == 0 )
                    break;

                // An object destroyed elsewhere (with its parent) is dropped too.
                if ( obj == null || !obj.gameObject.activeSelf )
                {
                    pooledObjectList.Remove( obj );
                    pooledObjectDic.Remove( obj );
                    GameObject.Destroy( obj );
                    rest--;
                }
            }
        }
    }

    private static GameObject poolAttachedObject = null;                    // オブジェクトプールをアタッチするオブジェクト

    public static ComponentPool<T> GetComponetPool( KeyValuePair<GameObject, T> obj )
    {
        // オブジェクトプールをよせ集めておくオブジェクトがなければ作る
        if ( poolAttachedObject == null )
        {
            // An existing object with this name is reused, so pools of different T can share one
            // holder GameObject.
            poolAttachedObject = GameObject.Find( "ComponetPool" );

            if ( poolAttachedObject == null )
                poolAttachedObject = new GameObject( "ComponetPool" );
        }

        // プーリングしているデータがあるか調べる
        var pools = poolAttachedObject.GetComponents<ComponentPool<T>>();
        foreach ( var pool in pools )
        {
            if ( pool.prefabObject == obj.Key && pool.prefabComponent == obj.Value )
                return pool;
        }

        // Pools placed elsewhere in the scene count too, matched on both prefab object and prefab
        // component, before a new pool is added to the holder.
        var objs = FindObjectsOfType<ComponentPool<T>>();
        foreach ( var pool in objs )
        {
            if ( pool.prefabObject == obj.Key && pool.prefabComponent == obj.Value )
                return pool;
        }

        // ComponentPool
        var component = poolAttachedObject.AddComponent<ComponentPool<T>>();
        // With prepareCount left at 0 on the new pool, its periodic trim can remove every inactive
        // object.
        component.prefabObject = obj.Key;
        component.prefabComponent = obj.Value;

        return component;
    }


    /// <summary>
    /// アクティブになっているプールオブジェクトリストを所得
    /// </summary>
    public List<T> GetActiveClassList()
    {
        List<T> temp = new List<T>();
        foreach ( var obj in pooledObjectDic )
        {
            if ( obj.Key.activeSelf )
            {
                temp.Add( obj.Value );
            }
        }
        return temp;
    }

}
