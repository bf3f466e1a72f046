using UnityEngine;
using UnityEngine.UI;

// A boss on the story ladder (prefab "Prefabs/GUI/StoryEnemyButton").
public class StoryBtnEnemy : MonoBehaviour
{
    /// <summary>
    /// References only, with no behaviour. All setup happens outside this class.
    /// </summary>
    public Image imgAvatar;
    public Image imgLock;
    public Image imgDif;
    public Text txtNumber;
    public Button btn;
}
