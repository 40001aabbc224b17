/*
 * Declares an empty panel type that inherits all its behaviour from UIPanel, giving UIPanelManager
 * a distinct type to look it up by.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AR;
using DG.Tweening;
using Object = UnityEngine.Object;

namespace UI
{
    sealed class TreasuresPanel: UIPanel
    {

    }
}
