/*
 * Shows the intro picture for the chosen game, then loads that game on a click. The non-digital
 * build finds the sequence child named CapitolInterface_Data.imageName and loads
 * CapitolInterface_Data.fullName. The digital build uses Clasa2_DataHolder.introImageIndex and
 * Clasa2_DataHolder.gameName, which the book manager saved. Both the next button and any left
 * mouse press lead to DoNext.
 */
using System.Linq;
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using EduUtils.Visual;
using UnityEngine;

public class Intro : MonoBehaviour
{
    public GameObject nextButton;
    public ObjectSequence imageSequence;

    public bool digitalVersion = false;

    public void Start()
    {
        if (!digitalVersion)
        {
            // The sibling index of the child whose name matches is shown; a child named exactly
            // imageName must exist, as FirstOrDefault otherwise yields null.
            imageSequence.setCurrentChildIndex(imageSequence.children.Where(x => x.name == CapitolInterface_Data.imageName).FirstOrDefault().transform.GetSiblingIndex());
        }
        else
        {
            Debug.Log(Clasa2_DataHolder.introImageIndex);
            Debug.Log(Clasa2_DataHolder.gameName);
            imageSequence.setCurrentChildIndex(Clasa2_DataHolder.introImageIndex);
        }

        nextButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoNext;
    }

    public void Update()
    {
        if(!Navigator.getInstance().isLoading)
        {
            // Any left press anywhere counts as a click on next, whatever was hit.
            if(Input.GetMouseButtonDown(0))
                DoNext(null, MouseEventType.CLICK);
        }
    }

    private void DoNext(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && !Navigator.getInstance().isLoading)
        {
            //NOTE: changed so it can work for both capitol connection and when testing directly the game
            if (!digitalVersion)
                Navigator.getInstance().LoadLevel(CapitolInterface_Data.fullName);
            else
                Navigator.getInstance().LoadLevel(Clasa2_DataHolder.gameName);
        }
    }
}
