/*
 * Declares EventWindowView, a delegate type that takes no arguments and returns void.
 */
using UnityEngine;

public delegate void EventWindowView();
