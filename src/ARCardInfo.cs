/*
 * Holds inspector references to two text labels and a menu panel, with no behaviour.
 */
using Saves;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ARCardInfo : MonoBehaviour
{
    [SerializeField] private Text textBeads;
    [SerializeField] private Text textEnemies;
    [SerializeField] MenuPanel menuPanel;
}
