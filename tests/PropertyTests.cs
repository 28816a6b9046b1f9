/*
 * Checks the properties panel's range row. SetSerialized writes a component's fields by
 * reflection, and Child adds UI children under a parent, so the test can wire a
 * HiePropertyDrawer_range by hand. It then checks that the slider, the number field and the bound
 * value follow one another, and that a value typed past the range is held at its bound.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Vision.Tests
{
    public class PropertyTests
    {
        internal static void SetSerialized(object target, string name, object value)
        {
            // DeclaredOnly limits each lookup to one type, so the loop climbs the base types to
            // reach private fields declared on a base class; if no type has the field, it throws.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        internal static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the child's local transform values instead of recomputing them
            // for the parent.
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        // Edit a number in a range: the "range" row of the properties panel.
        [Fact]
        public void RangeDrawerKeepsSliderAndFieldInStepInsideMinMax()
        {
            EngineHost.Reset();
            float intensity = 2f;
            // The getter and setter close over intensity, so the test reads the property's value
            // straight from that local; the range is 0 to 10.
            var property = new HieProperty_Range(() => intensity, v => intensity = v, 0f, 10f) { FieldName = "强度" };

            var row = new GameObject("range", typeof(RectTransform));
            var drawer = row.AddComponent<HiePropertyDrawer_range>();
            var slider = Child<Slider>(row, "Slider");
            var field = Child<HiePropertyDrawer_NumberField>(row, "NumberField");
            var label = Child<Text>(row, "FieldText");
            SetSerialized(drawer, "slider", slider);
            SetSerialized(drawer, "field", field);
            SetSerialized(drawer, "FieldText", label);

            drawer.SetProperty(property);
            EngineHost.Step();
            Assert.Equal("强度", label.text);
            Assert.Equal(2f, slider.value);
            Assert.Equal(2f, field.Value);

            slider.value = 7.5f;
            Assert.Equal(7.5f, intensity);
            Assert.Equal(7.5f, field.Value);

            // 42 is past the maximum of 10, so the value, the slider and the field all end at 10.
            field.Value = 42f;
            Assert.Equal(10f, intensity);
            Assert.Equal(10f, slider.value);
            Assert.Equal(10f, field.Value);
        }
    }
}
