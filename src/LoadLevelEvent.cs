/*
 * A serializable UnityEvent that hands a LevelClass to listeners, including those set in the
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class LoadLevelEvent : UnityEvent<LevelClass>
{
}
