/*
 * Shows a quest objective's description, with a blue star first and a gold star revealed only if
 * the objective was completed; both init methods return the instance so calls can be chained.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestResult : MonoBehaviour
{
    [SerializeField]
    private Text _descriptionText;
    [SerializeField]
    private Image _blueStarImage;
    [SerializeField]
    private Image _goldStarImage;

    private bool isCompleted;

    public UIQuestResult initInfo(IQuestObjective questResult)
    {
        _descriptionText.text = questResult.description;
        // Resets the stars to blue-only, so reused entries do not keep an earlier gold star.
        _blueStarImage.gameObject.SetActive(true);
        _goldStarImage.gameObject.SetActive(false);

        return this;
    }

    public UIQuestResult initResult(IQuestObjective questResult)
    {
        // Stores the result without changing the stars; setGoldenStar reveals gold later from this
        // flag.
        isCompleted = questResult.isCompleted;
        _descriptionText.text = questResult.description;

        return this;
    }

    public void setGoldenStar()
    {
        _goldStarImage.gameObject.SetActive(isCompleted);
    }
}
