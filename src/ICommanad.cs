/// <summary>
/// Declares three parameterless void steps, Entry, Update and Exit, that an implementing command
/// provides.
/// </summary>
public interface ICommanad
{
	void Entry();

	void Update();

	void Exit();
}
