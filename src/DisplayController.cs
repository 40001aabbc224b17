/*
 * Switches between the settings starter, the numeric board and the abacus views. Each switch calls
 * HideAll first, so only the chosen view stays active. At start it opens the settings starter and
 * initialises gameSettings.
 */
using UnityEngine;

public class DisplayController : Singleton<DisplayController> {

	public BoardController board;
	public AbacusController abacus;
	public GameSettings gameSettings;
	[SerializeField] private ManualStarter manualStarter;

	public ManualStarter ManualStarter { get { return manualStarter; } }

	void Start () {
		ResetLanguage();
		GoSettings();
	}

	public void GoSettings() {
		ShowManualStarter();
		gameSettings.Init(true);
	}

	public void ShowManualStarter() {
		HideAll();
		manualStarter.gameObject.SetActive(true);
	}

	public void GoNumericGame() {
		HideAll();
		board.gameObject.SetActive(true);
	}

	public void GoAbacusGame() {
		HideAll();
		abacus.gameObject.SetActive(true);
		abacus.ResetAbacus();
	}

	/// <summary>
	/// Deactivates all four views, gameSettings included, so the callers can then activate exactly
	/// one.
	/// </summary>
	void HideAll() {
		board.gameObject.SetActive(false);
		abacus.gameObject.SetActive(false);
		gameSettings.gameObject.SetActive(false);
		manualStarter.gameObject.SetActive(false);
	}

	void ResetLanguage() {
	}

}
