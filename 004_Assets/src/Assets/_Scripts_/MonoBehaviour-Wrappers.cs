/*
 * Collects shared helpers: cached PropertyInfo handles for text component properties, a
 * MonoBehaviour singleton base, and array and dictionary extension methods. The PropertyInfo
 * fields are static, so each is built once when VisionItem.Property.Text is first used.
 * MonoSingleton keeps one static instance per closed type T, which is found in the scene, created
 * on demand or set by Awake. The ArrayHelper methods scan linearly and work in place, except those
 * that return a new array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Mono.Reflection
{
    public class VisionItem
    {
        public class Property
        {
            public class Text
            {
                /// <summary>
                /// 文字颜色
                /// </summary>
                public static PropertyInfo txtColorField = Battlehub.Utils.Strong.PropertyInfo((TextMeshProUGUI _txt) => _txt.color, "_tmpro_txt_color");
                public static PropertyInfo InputFieldTextProperty = Battlehub.Utils.Strong.PropertyInfo((TMP_InputFieldCustom obj) => obj.text, "_tmpro_text_txt");
                public static PropertyInfo txtFontName = Battlehub.Utils.Strong.PropertyInfo((MonoVisionText mvt) => mvt.Font, "_tmpro_text_font_by_name");
                public static PropertyInfo txtFontSize = Battlehub.Utils.Strong.PropertyInfo((TextMeshProUGUI mvt) => mvt.fontSize, "_tmpro_text_font_size");
                public static PropertyInfo txtFontStyle = Battlehub.Utils.Strong.PropertyInfo((TextMeshProUGUI mvt) => mvt.fontStyle, "_tmpro_text_font_style");
                public static PropertyInfo txtFontAlign = Battlehub.Utils.Strong.PropertyInfo((TextMeshProUGUI mvt) => mvt.alignment, "_tmpro_text_font_align");
                public static PropertyInfo txtFontLineSpacing = Battlehub.Utils.Strong.PropertyInfo((TextMeshProUGUI mvt) => mvt.lineSpacing, "_tmpro_text_font_lineSpacing");
                public static PropertyInfo txtFontCharacterSpacing = Battlehub.Utils.Strong.PropertyInfo((TextMeshProUGUI mvt) => mvt.characterSpacing, "_tmpro_text_font_characterSpacing");
            }

        }
    }
}
namespace Common
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        #region Singleton
        private static T instance;
        public static T I
        {
            get
            {
                // With no known instance it searches the scene; failing that it creates a
                // GameObject and adds T, and AddComponent runs Awake on the new active object at
                // once, which sets instance and calls Init, so the new component is returned. A
                // found component is given Init here before being returned.
                if (instance == null)
                {
                    instance = UnityEngine.Object.FindObjectOfType<T>();
                    if (instance == null)
                    {
                        var singleton = new GameObject("[Singleton of " + typeof(T) + "]");
                        singleton.AddComponent<T>();
                        return instance;
                    }
                    instance.Init();
                }
                return instance;
            }
        }

        protected void Awake()
        {
            // A second component keeps running but does not replace a live instance; a destroyed
            // Unity object compares as false, so a new component can take over after the old one
            // is destroyed.
            if (instance == null || !instance.gameObject)
            {
                instance = this as T;
                Init();
            }
        }

        protected virtual void Init()
        {

        }
        #endregion
    }



    public static class ArrayHelper
    {
        /// <summary>
        /// apply to array list transfomration.
        /// </summary> 
        /// <param name="step">負值代表translation to right </param>
        public static void MoveItemIndex<T>(
            this T[] Array, int Startindex, int step)
        {
            // Shifts the items between Startindex and Startindex+step one place toward Startindex
            // and puts the saved item at the far end. Example: [a,b,c,d] with Startindex 0, step 2
            // gives [b,c,a,d]; Startindex 2, step -1 gives [a,c,b,d]. A step of 0 divides by zero
            // and throws.
            var item = Array[Startindex];
            int _step = step / Math.Abs(step);
            while (step != 0)
            {
                var next = Startindex + _step;
                Array[Startindex] = Array[next];
                Startindex = next;
                step -= _step;
            }
            Array[Startindex] = item;
        }

        public static void
            InsertInto<T>(this T[] array, int index, T go, bool moveLeft = false)
        {
            // The length is unchanged, so the last element (with moveLeft, the first) is dropped.
            // Example: inserting x at 1 into [a,b,c,d] gives [a,x,b,c]; with moveLeft it gives
            // [b,x,c,d].
            if (moveLeft)
            {
                for (int ss = 0; ss < index; ss++)
                {
                    array[ss] = array[ss + 1];
                }
            }
            else
            {
                for (int ss = array.Length - 1; ss > index; ss--)
                {
                    array[ss] = array[ss - 1];
                }
            }

            array[index] = go;
            return;
        }

        public static bool Exist<T>(this T[] array, Func<T, bool> match)
        {
            for (int ss = 0; ss < array.Length; ss++)
            {
                if (match(array[ss])) return true;
            }
            return false;
        }

        public static bool TryFind<T>(this T[] array, out T item, Func<T, bool> match)
        {
            item = default(T);
            for (int ss = 0; ss < array.Length; ss++)
            {
                if (match(array[ss]))
                {
                    item = array[ss];
                    return true;
                }
            }
            return false;
        }

        public static int IndexOf<T>(this T[] array, T go)
        {
            for (int ss = 0; ss < array.Length; ss++)
            {
                // Relies on the element's Equals, so a null element met during the scan throws
                // NullReferenceException.
                if (array[ss].Equals(go)) return ss;
            }
            return -1;
        }

        public static KeyValuePair<K, V>
            GetPair<K, V>(this Dictionary<K, V> dic,
            Predicate<KeyValuePair<K, V>> match, bool isNullThrow = true)
        {
            // Returns the first match in enumeration order; with no match it throws
            // KeyNotFoundException, or returns a pair of default key and value when isNullThrow is
            // false.
            foreach (var pair in dic)
            {
                if (match(pair))
                {
                    return pair;
                }
            }

            if (isNullThrow)
                throw new KeyNotFoundException("Key and pair has not fonud in this dictionary");

            return default(KeyValuePair<K, V>);
        }

        public static bool TryGetPair<K, V>(this Dictionary<K, V> dic,
            Predicate<KeyValuePair<K, V>> match, out KeyValuePair<K, V> result)
        {
            result = default(KeyValuePair<K, V>);
            foreach (var pair in dic)
            {
                if (match(pair))
                {
                    result = pair;
                    return true;
                }
            }
            return false;
        }


        public static T Find<T>(this T[] array, Func<T, bool> condition)
        {
            // No match gives default(T), which cannot be told apart from a matching default
            // element; TryFind reports that through its result.
            for (var i = 0; i < array.Length; i++)
                if (condition(array[i]))
                    return array[i];
            return default(T);
        }

        public static T[] FindAll<T>(this T[] array, Func<T, bool> condition)
        {
            List<T> rst = new List<T>();
            for (var i = 0; i < array.Length; i++)
                if (condition(array[i]))
                    rst.Add(array[i]);
            return rst.ToArray();
        }

        public static T GetMax<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            // An empty array throws at array[0]. The comparison is strict, so the first of several
            // equal keys wins.
            T max = array[0];
            for (var i = 0; i < array.Length; i++)
                if (condition(max).CompareTo(condition(array[i])) < 0)
                    max = array[i];
            return max;
        }

        public static T GetMin<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            T min = array[0];
            for (var i = 0; i < array.Length; i++)
                if (condition(min).CompareTo(condition(array[i])) > 0)
                    min = array[i];
            return min;
        }

        /// <summary>
        /// Bubble sort in place, calling condition twice per comparison; swaps happen only when
        /// strictly greater, so equal keys keep their order. Example: keys [3,1,2] become [1,2,3]
        /// in the first pass.
        /// </summary>
        public static void OrderBy<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            //算法  冒泡 什么都是数字 
            for (int i = 0; i < array.Length - 1; i++) //排序趟数，两两比较的轮数
            {
                for (int j = 0; j < array.Length - 1 - i; j++)//循环一趟的具体过程
                {
                    if (condition(array[j]).CompareTo(condition(array[j + 1])) > 0)  //if(前面的数比后面的大) -> 交换
                    {
                        var _ = array[j];
                        array[j] = array[j + 1];
                        array[j + 1] = _;
                    }
                }
            }
        }

        /// <summary>
        /// Same as OrderBy but swaps when the earlier key is strictly smaller, giving descending
        /// order.
        /// </summary>
        public static void OrderDescding<T, Q>(this T[] array, Func<T, Q> condition) where Q : IComparable
        {
            //算法  冒泡 什么都是数字 
            for (int i = 0; i < array.Length - 1; i++) //排序趟数，两两比较的轮数
            {
                for (int j = 0; j < array.Length - 1 - i; j++)//循环一趟的具体过程
                {
                    if (condition(array[j]).CompareTo(condition(array[j + 1])) < 0)  //if(前面的数比后面的小) -> 交换
                    {
                        var _ = array[j];
                        array[j] = array[j + 1];
                        array[j + 1] = _;
                    }
                }
            }
        }

        public static Q[] Select<T, Q>(this T[] array, Func<T, Q> condition)
        {
            Q[] rst = new Q[array.Length];
            for (var i = 0; i < array.Length; i++)
                rst[i] = condition(array[i]);
            return rst;
        }
    }
}
