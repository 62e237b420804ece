/*
 * Builds explicit up and down navigation for a vertical list of selectables in array order,
 * linking each interactable entry to its nearest interactable neighbours and skipping null or
 * non-interactable ones. Links reflect interactable state at the moment Setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationManager : MonoBehaviour
{
    [SerializeField] private Selectable[] selectables;

    public void Setup()
    {
        int SelectablesCount = selectables.Length;
        for(int i = 0; i < SelectablesCount; i++)
        {
            SetupSelectable(i, SelectablesCount);
        }
    }

    void SetupSelectable(int index, int count)
    {
        Selectable Selectable = selectables[index];
        if(Selectable == null)
        {
            return;
        }

        // Navigation is a struct, so this copy is edited and then written back at the end.
        Navigation Navigation = Selectable.navigation;

        if (!Selectable.interactable)
        {
            Navigation.mode = Navigation.Mode.None;
        }
        else
        {
            Navigation.mode = Navigation.Mode.Explicit;
            // Example: for [A, B not interactable, C], A goes down to C, C goes up to A, and B
            // gets mode None. When no neighbour is found, the copied link keeps its previous
            // value.
            for (int i = index - 1; i >= 0; i--)
            {
                if (selectables[i] == null)
                {
                    continue;
                }
                if (selectables[i].interactable)
                {
                    Navigation.selectOnUp = selectables[i];
                    break;
                }
            }
            for (int i = index + 1; i < count; i++)
            {
                if (selectables[i] == null)
                {
                    continue;
                }
                if (selectables[i].interactable)
                {
                    Navigation.selectOnDown = selectables[i];
                    break;
                }
            }
        }

        Selectable.navigation = Navigation;
    }
}
