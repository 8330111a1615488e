/*
 * Holds one word's syllable objects on a flower; FlowerGame treats the first goodSyllablesCount
 * entries as correct.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap3.Game4
{
    public class FlowerWord : MonoBehaviour
    {
        public GameObject[] allWords;
        public int goodSyllablesCount;
        public int badSyllablesCount;
    }
}
