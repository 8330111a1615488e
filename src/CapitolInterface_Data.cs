/*
 * Static values shared across scenes; Intro reads imageName to choose its picture and fullName to
 * name the scene it loads.
 */
using UnityEngine;

public class CapitolInterface_Data : MonoBehaviour
{
    public static string imageName;
    public static string fullName;
    public static int chapterIndex;
}
