/// <summary>
/// エネミー生成と死亡モーション用クラス
/// </summary>
public class EnemyRemoteController
{
    /// <summary>
    /// Both commands start unassigned, and every Start, Update and End call below is skipped while
    /// its command is null.
    /// </summary>
    private ICommanad _entryCommand;
    private ICommanad _deadCommand;
     
    /// <summary>
    /// 開始演出処理
    /// </summary>
    public ICommanad EntryCommand
    {
        // Write-only; assigning a new command replaces the old one without calling its Exit.
        set { _entryCommand = value; }
    }

    /// <summary>
    /// 死亡演出処理
    /// </summary>
    public ICommanad DeadCommand
    {
        set { _deadCommand = value; }
    }

    public void EntryStart()
    {
        if (_entryCommand == null) return;
        _entryCommand.Entry();
    }

    public void EntryUpdate()
    {
        if (_entryCommand == null) return;
        _entryCommand.Update();
    }

    public void EntryEnd()
    {
        if (_entryCommand == null) return;
        _entryCommand.Exit();
    }

    public void DeadStart()
    {
        if (_deadCommand == null) return;
        _deadCommand.Entry();
    }

    public void DeadUpdate()
    {
        if (_deadCommand == null) return;
        _deadCommand.Update();
    }

    public void DeadEnd()
    {
        if (_deadCommand == null) return;
        _deadCommand.Exit();
    }
}
