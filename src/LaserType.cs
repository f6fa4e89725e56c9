/*
 * Declares two serializable enums, one of three actions and one of eight object kinds.
 */
using UnityEngine;

[System.Serializable]
public enum Action { die, direct, inverse }
[System.Serializable]
public enum ObjectType { bridge, laser, laserReceiver, overturnRay, placeholder, tesla, teleporter, room }
