/*
 * Lets the user choose one of two books. Each book gets mouse events: hovering toggles its first
 * child as an overlay, and a click opens it. Opening scales the chosen book to 1 and moves it to
 * the origin, shrinks the other to half and sends it to switchPositions of the chosen index. It
 * hides the other book's interface units, then shows the chosen book's units once the move
 * finishes. A static LastBook keeps the choice across scene loads, so returning reopens that book
 * and skips the DOTween intro animations.
 */
using EduUtils.Events;
using EduUtils.Interface.CapitolInterface;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class InterfaceBookController : MonoBehaviour
{
    public Transform[] switchPositions;
    public GameObject[] books;
    public GameObject overlay;
    public InterfaceUnitMultidimensionalArray[] booksUnits;

    private GameObject selectedBook;
    private bool canClick = true;
    /// <summary>
    /// Static, so it outlives scene reloads; -1 means no book has been opened yet.
    /// </summary>
    private static int LastBook = -1;

    // Start is called before the first frame update
    public void Start()
    {
        foreach (var go in books)
        {
            go.AddComponent<MouseEventSystem>().MouseEvent += OnBookTrigger;
        }

        MouseEventProccessor.Instance.captureMouseMouveEvents = true;

        if (LastBook != -1)
        {
            foreach (var go in books)
            {
                go.GetComponent<DOTweenAnimation>().enabled = false;
            }

            // A remembered choice reopens that book directly; the intro DOTween animations are
            // disabled and not played.
            OpenBook(books[LastBook], true);
            return;
        }

        foreach (var go in books)
        {
            go.GetComponent<DOTweenAnimation>().DOPlay();
        }
    }

    private void OnBookTrigger(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            OpenBook(target);
        }

        if (type == MouseEventType.ENTER && canClick)
        {
            // Each book's first child is its hover overlay; the overlay field is pointed at the
            // hovered book's child.
            overlay = target.transform.GetChild(0).gameObject;
            overlay.SetActive(true);
        }

        if (type == MouseEventType.EXIT && canClick)
        {
            overlay = target.transform.GetChild(0).gameObject;
            overlay.SetActive(false);
        }
    }


    public void OpenBook(GameObject target, bool animate = true)
    {
        // Clicking the book that is already open does nothing.
        if (selectedBook != null && selectedBook == target)
            return;

        int index = System.Array.IndexOf(books, target);
        selectedBook = target;
        overlay = target.transform.GetChild(0).gameObject;
        overlay.SetActive(false);

        LastBook = index;

        StartCoroutine(ShowBookUnits(index));
    }

    private IEnumerator ShowBookUnits(int bookIndex)
    {
        // Clicks wait until the books have moved.
        canClick = false;
        // With two books, this is the one not selected.
        GameObject otherBook = books.Where(e => e != selectedBook).FirstOrDefault();
        selectedBook.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
        selectedBook.transform.DOMove(Vector3.zero, 0.5f).SetEase(Ease.OutExpo);
        otherBook.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);


        // Assumes exactly two books: opening book 1 hides the units of book 0, and opening book 0
        // hides those of book 1.
        foreach (var element in booksUnits[bookIndex == 0 ? 1 : 0].elements)
        {
            element.Hide();
        }

        // Waits out the other book's 0.5 second move before showing units and re-enabling clicks.
        yield return otherBook.transform.DOMove(switchPositions[bookIndex].position, 0.5f).SetEase(Ease.OutExpo).WaitForCompletion();
        foreach (var element in booksUnits[bookIndex].elements)
        {
            element.Show();
        }
        canClick = true;
    }
}
