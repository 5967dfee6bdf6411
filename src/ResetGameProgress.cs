/*
 * When Unity sends Reset, clears the last-entered level and marks every already-seen level of each
 * menu sequence incomplete; unseen levels are left untouched.
 */
using UnityEngine;

public class ResetGameProgress : MonoBehaviour
{
    public MenuLevelSequences menuLevelSequences;

    void Reset()
    {
        UserData.ClearLastLevelIdEntered();

        for (int i = 0; i < menuLevelSequences.levelSequences.Length; i++)
        {
            foreach (int levelId in menuLevelSequences.levelSequences[i].GetAllLevelIds())
            {
                if (LevelProgressMonitor.HasSeenLevel(levelId))
                    LevelProgressMonitor.MarkLevelIncomplete(levelId);
            }
        }

    }
}
