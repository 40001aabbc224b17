using TMPro;
using UnityEngine;

/// <summary>
/// An on-screen answer pad writing into an input field and submitting to an acceptor.
/// </summary>
public interface INumpadInput
{
    GameObject MyObject { get; }
    bool IsInteractable { get; set; }
    void Init(TMP_InputField inputObj, ISubmitAcceptor submitObj);
    void SetCorrectAnswer(int answer);
    void OnSubmit();
}
