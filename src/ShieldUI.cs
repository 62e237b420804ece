/*
 * Shield counter that starts hidden, hides again at zero and otherwise shows the amount.
 */
using UnityEngine;
using TMPro;

public class ShieldUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text = default;

    public void Initialize()
    {
        gameObject.SetActive(false);
    }

    public void UpdateShieldAmount(int amount)
    {
        if(amount == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            text.text = amount.ToString();
        }
    }
}
