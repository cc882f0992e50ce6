/*
 * Delegate type for callbacks that receive the Selectable that was selected.
 */
using UnityEngine;
using UnityEngine.UI;
public delegate void SelectableSelected(Selectable sel);
