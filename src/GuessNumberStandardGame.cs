/*
 * Minimal IGame for the guess-number mode: Init keeps the host and settings, answers need no
 * confirmation, and RestConfirmAnswer has the host finish with a zero stat.
 */
using UnityEngine;

public class GuessNumberStandardGame : IGame
{
	protected object host;
	protected GameSettings gameSettings;

	#region IGame implementation

	public GameType GameType {
		get {
			return GameType.GuessNumber;
		}
	}

	public void Init (params object[] args)
	{
		host = args [0];
		gameSettings = (GameSettings)args [1];
	}

	public void OnInterrupt ()
	{

	}

	public void ConfirmAnswer (params object[] args)
	{
	}

	public bool RestConfirmAnswer (ref int gameCount)
	{
		((IReusable)host).Finish(Vector2.zero);
		return true;
	}

	#endregion
}
