/*
 * Holds the editor's selection state and scene lookups: the ordered list of selected items, the
 * canvas lists, the 2D and 3D roots and the light data. The first selected item counts as the
 * current one, and more than one item makes a multiple selection. Selecting several items fits an
 * invisible RectTransform around their rotated corners so it can stand in for the group. Every
 * selection change is passed to the properties panel controller.
 */
using com.unity.localize;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;

namespace Vision.Editor
{
    public class VisionEditorData
    {
        public bool MultipleSelect
        {
            get
            {
                return SelectedItems.Count > 1;
            }
        }

        public MonoVisionItem CurrentSelect
        {
            get
            {

                // Index 0 is the current item, so the first element passed to SetSelect becomes
                // CurrentSelect.
                if (SelectedItems.Count > 0)
                {

                    return SelectedItems[0];

                }

                return null;
            }
        }

        public MonoVisionItem CurrentHoverd { get; set; }
        public MonoVisionCanvas CurrentFocusCanvas { get; set; }
        public MonoVisionCanvas CurrentSelectedCanvas { get; set; }


        /// <summary>
        /// The selecter hands out this same list object through its Items property.
        /// </summary>
        public List<MonoVisionItem> SelectedItems { get; set; }
        [Obsolete("use monovcanvas instead.", true)]
        public List<VisionGroup> GroupDatas { get; set; }
        public List<MonoVisionCanvas> CanvasDatas { get; set; }
        public List<MonoVisionCanvas> CanvasDataActives
        {
            get
            {
                // Built fresh on each read: it copies CanvasDatas, drops canvases marked destroyed
                // or inactive in the hierarchy, and sorts by display index. Edits to the result do
                // not touch CanvasDatas.
                var res = new List<MonoVisionCanvas>();
                res.AddRange(CanvasDatas);
                res.RemoveAll(mvc => mvc.MarkAsDestroyed || !mvc.gameObject.activeInHierarchy);
                res.Sort(new VisionEditor.SortMonoVisionCanvasByDisplayIndex());
                return res;
            }
        }

        public VisionLight Light
        {
            get
            {
                // A light component in the scene comes first; otherwise the data is built from
                // SunLight, and null is returned when neither exists. The scene search runs on
                // every read.
                var lightc = GameObject.FindObjectOfType<MonoVisionLight>();
                if (lightc)
                {
                    return lightc.LightData;
                }

                if (!SunLight)
                {
                    return null;
                }

                return new VisionLight()
                {
                    location = SunLight.transform.CreateData(),
                    light = SunLight.CreateData(),
                };
            }
        }
        public Light SunLight { get; set; }

        [Obsolete("obsolute", true)]
        public SkyboxData SkyBox { get; set; }


        public Transform D2Root
        {
            get
            {
                // Cached after the first lookup; Unity's null test also treats a destroyed
                // transform as missing, which starts a new search. An object tagged "2d" must
                // exist, or the .transform access throws.
                if (!_d2Root)
                {
                    _d2Root = GameObject.FindGameObjectWithTag("2d").transform;
                }
                return _d2Root;
            }
        }
        public Transform D3Root
        {
            get
            {
                if (!_d3Root)
                {
                    _d3Root = GameObject.FindGameObjectWithTag("3d").transform;
                }
                return _d3Root;
            }
        }
        private Transform _d2Root { get; set; }
        private Transform _d3Root { get; set; }

        public RectTransform MultipleSelectFakeRectangle { get; private set; }

        public VisionEditorData()
        {
            SelectedItems = new List<MonoVisionItem>();
            CanvasDatas = new List<MonoVisionCanvas>();


            // AddComponent<Image> gives the new object a RectTransform. Destroying only the Image
            // leaves an invisible object whose RectTransform serves as the multi-selection
            // bounding box.
            var img = new GameObject("fake rectangle").AddComponent<Image>();
            img.transform.SetParent(D2Root);
            GameObject.Destroy(img);
            MultipleSelectFakeRectangle = img.transform as RectTransform;

        }

        internal void SetSelect(MonoVisionItem[] mvis)
        {
            SelectedItems.Clear();
            SelectedItems.AddRange(mvis);
            OnselectItems();
        }

        private void OnselectItems()
        {
            PrefabAndPropertiesPanelController.instance.OnSelectItems(SelectedItems.ToArray());
            GetSetMultipleSelectedBounce(SelectedItems.ToArray());
        }

        /// <summary>
        /// Fits the fake rectangle to the union of all items' corners. It is moved under the first
        /// item's parent and takes that item's scale so the anchored coordinates can be compared.
        /// mvis must hold at least one element.
        /// </summary>
        private void GetSetMultipleSelectedBounce(MonoVisionItem[] mvis)
        {
            MultipleSelectFakeRectangle.transform.SetParent(mvis[0].transform.parent);
            MultipleSelectFakeRectangle.transform.localPosition = Vector3.zero;
            MultipleSelectFakeRectangle.transform.localScale = mvis[0].transform.localScale;
            MultipleSelectFakeRectangle.transform.localEulerAngles = Vector3.zero;

            var minus_x = 0f;
            var plus_x = 0f;
            var minus_y = 0f;
            var plus_y = 0f;
            minus_x = plus_x = mvis[0].Rect.anchoredPosition.x;
            minus_y = plus_y = mvis[0].Rect.anchoredPosition.y;

            // The first ref ends up with the largest x and the second with the smallest, and
            // likewise for y. The center and the absolute size below do not depend on which holds
            // which.
            for (int i = 0; i < mvis.Length; i++)
            {
                GetSetBounce(mvis[i], ref minus_x, ref plus_x, ref minus_y, ref plus_y);
            }

            var anchor_center = new Vector2(minus_x + plus_x,
               minus_y + plus_y) * 0.5f;
            MultipleSelectFakeRectangle.anchoredPosition = anchor_center;

            // Example: one unrotated item at anchoredPosition (0,0) with sizeDelta (2,1) has
            // corners at x ±1000 and y ±500, so the center is (0,0) and sizeDelta becomes
            // (2000,1000)/1000 = (2,1).
            var size = new Vector2(Mathf.Abs(plus_x - minus_x), Mathf.Abs(plus_y - minus_y));
            MultipleSelectFakeRectangle.sizeDelta = size / 1000f;
        }

        private void GetSetBounce(MonoVisionItem monoVisionItem, ref float mr, ref float ml, ref float mt, ref float mb)
        {
            var rect = monoVisionItem.Rect;
            // Half the sizeDelta scaled by 1000, matching the division by 1000 when the box size
            // is written back.
            var size = rect.sizeDelta * 500f;
            var size_x_n = new Vector2(size.x, -size.y);

            var zrotation = rect.localEulerAngles;
            // Z is negated before the two half-diagonals are rotated; the x and y local Euler
            // angles stay as they are.
            zrotation.z *= -1;

            var rotation = new Quaternion() { eulerAngles = zrotation };

            size = (Vector2)(rotation * (Vector3)(size));
            size_x_n = (Vector2)(rotation * (Vector3)(size_x_n));


            //calc relaite position.

            var p = rect.anchoredPosition + size;
            BounceCompair(p, ref mr, ref ml, ref mt, ref mb);
            p = rect.anchoredPosition - size;
            BounceCompair(p, ref mr, ref ml, ref mt, ref mb);
            p = rect.anchoredPosition + size_x_n;
            BounceCompair(p, ref mr, ref ml, ref mt, ref mb);
            p = rect.anchoredPosition - size_x_n;
            BounceCompair(p, ref mr, ref ml, ref mt, ref mb);
        }

        private void BounceCompair(Vector2 p, ref float mr, ref float ml, ref float mt, ref float mb)
        {
            if (p.x < ml)
            {
                ml = p.x;
            }

            if (p.x > mr)
            {
                mr = p.x;
            }

            if (p.y < mb)
            {
                mb = p.y;
            }

            if (p.y > mt)
            {
                mt = p.y;
            }
        }

        /// <summary>
        /// Single selection tells the panel about the item but does not refit the fake rectangle.
        /// </summary>
        internal void SetSelect(MonoVisionItem mvi)
        {
            SelectedItems.Clear();
            SelectedItems.Add(mvi);
            PrefabAndPropertiesPanelController.instance.OnSelectItem(mvi);
        }

        internal void TryAddSelect(MonoVisionItem mvi)
        {
            // The list is copied first because ManaulCancelSelect clears SelectedItems; the copy
            // is written back afterwards. A duplicate leaves the list unchanged but still
            // refreshes the panel.
            var list = new List<MonoVisionItem>(SelectedItems);
            if (!list.Contains(mvi))
            {
                list.Add(mvi);
                VisionApp.Selecter.ManaulCancelSelect();
                SelectedItems.Clear();
                SelectedItems.AddRange(list);
            }

            onMultipleItemsSelectionUpdated();
        }

        /// <summary>
        /// Two or more items refit the group box, none cancels the selection, and exactly one shows
        /// that item in the panel.
        /// </summary>
        private void onMultipleItemsSelectionUpdated()
        {
            if (SelectedItems.Count > 1)
            {
                OnselectItems();
                return;
            }

            if (SelectedItems.Count == 0)
            {
                VisionApp.Selecter.ManaulCancelSelect();
                return;
            }

            PrefabAndPropertiesPanelController.instance.OnSelectItem(CurrentSelect);
        }

        internal void TryRemoveSelect(MonoVisionItem mvi)
        {
            SelectedItems.Remove(mvi);
            onMultipleItemsSelectionUpdated();
        }

        public Renderer GroundMeshRenderer { get; internal set; }
    }
}
