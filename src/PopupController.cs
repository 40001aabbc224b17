/*
 * Queues popup messages and shows them one at a time, on panels chosen by popup type. Show adds an
 * item and starts the coroutine if none is running. The coroutine drains the queue: it holds each
 * panel for its show time, fades it, hides it and then calls the item's callback. SkipMessage and
 * SkipAll set flags that the coroutine checks every frame. Clearing currentWarningCrt at the end
 * lets the next Show start a new run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupController : Singleton<PopupController>
{
    //---------------------------------------------------------------------------------------------------------------------------------------
    //
    //								ПУБЛИЧНЫЕ ПОЛЕЙ
    //
    //---------------------------------------------------------------------------------------------------------------------------------------
    public Popup[] warningPanels;
	//---------------------------------------------------------------------------------------------------------------------------------------
	//
	//								ПРИВАТНЫЕ ПОЛЯ
	//
	//---------------------------------------------------------------------------------------------------------------------------------------
	Queue<PopupItem> messageQueue = new Queue<PopupItem>();
	/// <summary>
	/// Non-null while ShowWarningQueue runs; this stops a second coroutine from starting.
	/// </summary>
	Coroutine currentWarningCrt;
    bool skipCurrentMessage;
    bool skipAllMessage;
	//---------------------------------------------------------------------------------------------------------------------------------------
	//
	//								ПУБЛИЧНЫЕ МЕТОДЫ
	//
	//---------------------------------------------------------------------------------------------------------------------------------------
    public void Show(string text, float showTime = 1.5f, PopupType warningType = PopupType.Default, Action callback = null, string[] buttons = null, Action[] buttonsCallback = null)
    {
        // A new message cancels a pending skip-all, so the new message is not cleared from the
        // queue along with the older ones.
        skipAllMessage = false;
        messageQueue.Enqueue(new PopupItem(text, showTime, warningType, buttons, buttonsCallback) { callback = callback });

		if (currentWarningCrt == null)
			currentWarningCrt = StartCoroutine(ShowWarningQueue());
	}

    public void SkipMessage()
    {
        skipCurrentMessage = true;
    }

    public void SkipAll()
    {
        skipAllMessage = true;
        SkipMessage();
    }

	//---------------------------------------------------------------------------------------------------------------------------------------
	//
	//								ПРИВАТНЫЕ МЕТОДЫ
	//
	//---------------------------------------------------------------------------------------------------------------------------------------
	IEnumerator ShowWarningQueue()
	{
		while (messageQueue.Count > 0)
		{
            // Reset for each item, so a skip only cuts short the message that was showing when it
            // was requested.
            skipCurrentMessage = false;
			PopupItem current = messageQueue.Dequeue();

			// The enum value indexes warningPanels, so that array needs one panel per PopupType,
			// in enum order.
			int id = (int)current.type;
			warningPanels[id].SetActive(true);
			warningPanels[id].ChangeTransparency(1);
			warningPanels[id].SetText(current.text);
			warningPanels[id].SetElement(current);

			float timer = current.showTime;
			// Unscaled time keeps the countdown running even when Time.timeScale is zero.
			while (timer > 0 && !skipCurrentMessage)
			{
				timer -= Time.unscaledDeltaTime;
				yield return new WaitForEndOfFrame();
			}
		
			// Fade: alpha drops by the elapsed seconds starting from 1, over 0.5 s, so it ends
			// near 0.5. The ChangeTransparency(0) below then removes the panel outright.
			timer = 0.5f;
			float alpha = 1.0f;
			while (timer > 0 && !skipCurrentMessage)
			{
				timer -= Time.unscaledDeltaTime;
				alpha -= Time.unscaledDeltaTime;
				warningPanels[id].ChangeTransparency(alpha);
				yield return new WaitForEndOfFrame();
			}

            // Skip-all empties the rest of the queue, so the outer loop ends after this item's
            // callback.
            if (skipAllMessage)
            {
                skipAllMessage = false;
                messageQueue.Clear();
            }

			warningPanels[id].ChangeTransparency(0);
			warningPanels[id].SetActive(false);
			// The callback runs after the panel is hidden, once per shown item, including skipped
			// ones.
			current.callback?.Invoke();
		}

		currentWarningCrt = null;
	}

}
