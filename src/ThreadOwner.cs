/*
 * Lets callers ask whether the owner's thread is finishing.
 */
using UnityEngine;

public interface ThreadOwner
{
    bool IsThreadFinishing { get; }
}
