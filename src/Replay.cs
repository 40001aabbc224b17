/*
 * Base for replay prompts: accepting or denying both deactivate the prompt by default, and
 * subclasses report whether a replay is active.
 */
using UnityEngine;

public abstract class Replay : MonoBehaviour, IReplay
{
	public abstract bool IsReplay
	{
		get;
	}

	public virtual void OnAcceptReplay()
	{
		DeactivateReplay();
	}

	public virtual void OnDenyReplay()
	{
		DeactivateReplay();
	}

	protected abstract void DeactivateReplay();
}
