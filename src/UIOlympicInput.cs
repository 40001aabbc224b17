/*
 * Multiple-choice answer pad. SetCorrectAnswer builds five distinct wrong answers, puts the
 * correct one in at a random position and writes all six onto the child labels. Each symbol
 * pressed is appended and submitted at once, so one press is one answer.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


/// <summary>
/// Simple interface for enter numbers for Olympic
/// </summary>
public class UIOlympicInput : MonoBehaviour, INumpadInput
{
	#region Fields

	/// <summary>
	/// Largest up or down change to a middle digit of a scatter answer, and the upper limit on how
	/// many scatter answers are made.
	/// </summary>
	private const int SCATTER = 3;

	private TMP_InputField inputObj;
	private ISubmitAcceptor submitTo;
	private int answer;
	private Button[] buttons;

	#endregion

	#region Properties

	public GameObject MyObject { get; private set; }
	public bool IsInteractable 
	{ 
		get => buttons[0].IsInteractable(); 
		set => SetInteractable(value);
	}

    #endregion

    #region INumpadInput Methods

    public void Init(TMP_InputField inputObj, ISubmitAcceptor submitObj)
	{
		this.inputObj = inputObj;
		submitTo = submitObj;
		MyObject.SetActive(true);
		SetInteractable(true);
		this.inputObj.text = string.Empty;
	}

	public void SetCorrectAnswer(int answer)
	{
		this.answer = answer;
		GenerateAnswers();
	}

    #endregion

    public void OnEnterNumber(TextMeshProUGUI numberText)
	{
		OnEnterSymbol(numberText.text);
	}

	public void OnEnterSymbol(string symbol)
	{
		if (inputObj.text.Length >= inputObj.characterLimit) return;

		inputObj.text += symbol;

		OnSubmit();
	}

	public void OnBackspase()
	{
		string value = inputObj.text;
		if (value.Length == 0) return;
		inputObj.text = value[..^1].Trim();
	}

	public void OnSubmit()
	{
		submitTo.OnSubmit();
	}

	void GenerateAnswers()
	{
		string numberAnswer = answer.ToString();
		List<int> answers = new List<int>();
		// Random.Range with int arguments excludes the maximum, giving 1 to 3 scatter answers;
		// answers of one or two digits have no middle digits, so all five come from the near
		// range.
		int numsScatter = Random.Range(1, SCATTER + 1);
		if (numberAnswer.Length <= 2) numsScatter = 0;
		int numsNear = 5 - numsScatter;
		// numbers with scatter
		for (int n = 0; n < numsScatter; n++)
		{
			string scatterDigits =  numberAnswer[0].ToString();
			// foreach digit in number
			for (int i = 1; i < numberAnswer.Length - 1; i++)
			{
				int digit = int.Parse(numberAnswer[i].ToString());
				// generate digits for scatter
				List<int> digits = new List<int>();
				// Candidates are digits 1 to 9 within SCATTER of the original, never 0 and never
				// the digit itself. Example: for answer 427 the middle digit 2 gives candidates 1,
				// 3, 4 and 5, so 437 is possible.
				for (int j = digit - SCATTER; j <= digit + SCATTER; j++)
					if (digit != j && j >= 1 && j <= 9)
						digits.Add(j);
				int digitInScatter = digits[Random.Range(0, digits.Count)];
				scatterDigits += digitInScatter.ToString();
			}
			scatterDigits += numberAnswer[^1].ToString();
			int finalNum = int.Parse(scatterDigits);
			if (finalNum == answer || answers.Contains(finalNum)) n--;
			else answers.Add(finalNum);
		}
		// numbers near answer
		int indent = (int)(answer * 0.2f);
		// Near answers lie within 20 percent of the answer, or within numsNear + 1 for small
		// answers, and the lower bound is raised so none goes below zero. Example: answer 3 gives
		// indent 6, diffNum -3 and minIndent -3, so near answers fall in 0 to 8.
		if (indent < 5) indent = numsNear + 1;
		int minIndent = -indent;
		int diffNum = answer + minIndent;
		if (diffNum < 0) minIndent = -(indent + diffNum);
		for (int i = 0; i < numsNear; i++)
		{
			int nearAnswer = answer + Random.Range(minIndent, indent);
			if (nearAnswer == answer || answers.Contains(nearAnswer)) i--;
			else answers.Add(nearAnswer);
		}
		// insert correct answer
		answers.Insert(Random.Range(0, answers.Count + 1), answer);

		TextMeshProUGUI[] labels = MyObject.GetComponentsInChildren<TextMeshProUGUI>();
		// Labels are filled in child order; any labels beyond the six answers keep their old text.
		for (int i = 0; i < labels.Length && i < answers.Count; i++)
		{
			labels[i].text = answers[i].ToString();
		}
	}

	void Start()
	{
		MyObject = this.gameObject;
		buttons = gameObject.GetComponentsInChildren<Button>();
	}

	void SetInteractable(bool value)
	{
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].interactable = value;
	}
}
