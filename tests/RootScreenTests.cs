/*
 * Checks four screen components on bare objects: the fader's pulse, clear inactive state and
 * single instance, the sorting-layer setter's reach, the interface unit's slides, and the chapter
 * element's delayed rise.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;
using static Clasa2.Example.Scenes;

namespace Clasa2.Tests
{
    public class RootScreenTests
    {
        public RootScreenTests()
        {
            Player.Reset();
        }

        [Fact]
        public void FaderPulsesWhileActiveStaysClearWhileInactiveAndKeepsOneInstance()
        {
            Fader fader = Make("fader").AddComponent<Fader>();
            Material material = fader.GetComponent<Renderer>().material;

            // The lowest alpha is tracked over all 120 frames. The highest is tracked only after
            // frame 60, once the pulse is under way.
            float lowest = 1f, highest = 0f;
            for (int frame = 0; frame < 120; frame++)
            {
                Player.Frame();
                lowest = System.Math.Min(lowest, material.color.a);
                highest = System.Math.Max(highest, frame > 60 ? material.color.a : 0f);
            }
            // The pulse must reach almost fully clear and almost fully opaque.
            Assert.True(lowest < 0.05f && highest > 0.95f);

            fader.SetFaderState(Fader.FaderState.INACTIVE);
            Player.Frame();
            Assert.Equal(0f, material.color.a);
            // Alpha stays at 0 while inactive, even after a second has passed.
            Player.Run(1f);
            Assert.Equal(0f, material.color.a);

            Fader second = Make("second").AddComponent<Fader>();
            Player.Frame();
            // The second fader is destroyed, and the first stays the instance.
            Assert.True(second == null);
            Assert.Same(fader, Fader.Instance);
        }

        [Fact]
        public void SortingLayerSetterSetsEveryRendererBelowIncludingInactiveOnes()
        {
            SortingLayerSetter setter = Make("root").AddComponent<SortingLayerSetter>();
            setter.layerName = "foreground3";
            setter.sortingOrder = 5;
            SpriteRenderer shown = Sprite("shown", setter.transform).GetComponent<SpriteRenderer>();
            GameObject hidden = Sprite("hidden", shown.transform);
            hidden.SetActive(false);

            setter.setSortingLayer();

            // Both renderers get the layer, including the one on an inactive object.
            foreach (SpriteRenderer r in new[] { shown, hidden.GetComponent<SpriteRenderer>() })
            {
                Assert.Equal("foreground3", r.sortingLayerName);
                Assert.Equal(5, r.sortingOrder);
            }
        }

        [Fact]
        public void InterfaceUnitSlidesToShownAndHiddenHeightsAndALateHideWins()
        {
            InterfaceUnit unit = Make("unit").AddComponent<InterfaceUnit>();
            // The unit slides to pos_Y when shown and to defaultY when hidden.
            unit.pos_Y = 3f;
            unit.defaultY = -2f;

            unit.Show();
            Player.Run(0.6f);
            Assert.Equal(3f, unit.transform.localPosition.y, 3);

            unit.Hide();
            Player.Run(0.6f);
            Assert.Equal(-2f, unit.transform.localPosition.y, 3);

            // A hide called one frame after a show ends at the hidden height.
            unit.Show();
            Player.Frame();
            unit.Hide();
            Player.Run(0.6f);
            Assert.Equal(-2f, unit.transform.localPosition.y, 3);
        }

        [Fact]
        public void CapInterfaceElementRisesFromBelowAfterItsDelayThenIsReady()
        {
            // The element is placed at x 1 and y 2 and stays inactive while the animation is
            // configured.
            GameObject element = Make("element", null, 1f, 2f);
            element.SetActive(false);
            CapInterfaceElementAnim anim = element.AddComponent<CapInterfaceElementAnim>();
            anim.animDuration = 0.5f;
            anim.animEase = Ease.Linear;
            element.SetActive(true);

            // On enabling, the element jumps to y -9 and stays there for 0.1 s.
            Assert.Equal(-9f, element.transform.position.y);
            Player.Run(0.1f);
            Assert.Equal(-9f, element.transform.position.y);
            Assert.False(anim.IsReady);

            Player.Run(0.6f);
            Assert.True(element.transform.position.y > -9f);
            Player.Run(0.3f);
            // After one second in total, the element is back at its own height, its x unchanged,
            // and ready.
            Assert.Equal(2f, element.transform.position.y, 3);
            Assert.Equal(1f, element.transform.position.x);
            Assert.True(anim.IsReady);
        }
    }
}
