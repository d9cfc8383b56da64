/*
 * Adds an empty NGUI widget-container component to the editor's component menu; it has no
 * behaviour of its own.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Widget Container")]
public class UIWidgetContainer : MonoBehaviour { }
