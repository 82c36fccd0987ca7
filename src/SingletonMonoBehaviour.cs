/*
 * Gives each MonoBehaviour subclass T one shared instance: Instance falls back to a scene search,
 * and Awake destroys the whole GameObject of any later duplicate.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T> 
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if ( instance == null)
            {
                // Yields null with a warning when no active object of type T exists, so callers
                // must check the result.
                instance = (T)FindObjectOfType( typeof(T) );

                if ( instance == null )
                    Debug.LogWarning( typeof(T) + "is nothing" );
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        CheckInstance();  
    }
    protected bool CheckInstance()
    {
        if (instance == null)
        {
            instance = (T)this;
            return true;
        }
        else if ( Instance == this )
        {
            return true;
        }
        Destroy( this.gameObject );
        return false;
    }
}
