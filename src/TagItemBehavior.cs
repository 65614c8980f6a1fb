/*
 * Shows a tag marker's image. On Start it finds the child named Image and, when the linked TagItem
 * has an interaction, loads a sprite named after that interaction's type. SetTagColor tints the
 * image and finds the child itself, so colouring works even before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeVio.nsVideoLine;

// TagItemBehavior
public class TagItemBehavior : MonoBehaviour
{
    /// <summary>
    /// TagItem.Init sets this right after instantiating the prefab, which is before Start runs, so
    /// UpdateUI can use it.
    /// </summary>
    [HideInInspector]
    public TagItem mTagMarqueurOnTimeline = null;
    GameObject mImage;

    void Start()
    {
        mImage = transform.Find("Image").gameObject;

        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void UpdateUI()
    {
        if ( mTagMarqueurOnTimeline != null
          && mTagMarqueurOnTimeline.interaction != null )
        {
            // The sprite name is built from the interaction type. If no such resource exists, the
            // sprite becomes null and the error below is logged. Markers for old tags have no
            // interaction and keep the prefab's image.
            mImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/Tags/tag_" + mTagMarqueurOnTimeline.interaction.mType);

            if ( mImage.GetComponent<Image>().sprite == null )
            {
                Debug.LogError("Il manque la resource suivante: Textures/NewUI2017/Tags/tag_" + mTagMarqueurOnTimeline.interaction.mType);
            }
        }
    }

    public void SetTagColor(Color c)
    {
        if (mImage == null)   mImage = transform.Find("Image").gameObject;

        mImage.GetComponent<Image>().color = c;
    }


}
