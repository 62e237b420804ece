// Stand-in for UnityEngine.UI.Selectable and Navigation: interactable (with parent CanvasGroups),
// selection through EventSystem.current, and move events following explicit or automatic
// navigation (automatic picks the nearest enabled selectable in the direction, as Unity scores it).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Navigation modes, defaults and the explicit or automatic search match Unity's scoring. This
    /// stub leaves out selection by pointer press and every visual state transition.
    /// </summary>
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation navigation = new Navigation();
                navigation.m_Mode = Mode.Automatic;
                return navigation;
            }
        }
    }

    /// <summary>
    /// There are no pointer down or up handlers, so a press does not select this object, unlike
    /// Unity. Selection comes only through Select or EventSystem.current.
    /// </summary>
    public class Selectable : UIBehaviour, IMoveHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        static Selectable()
        {
            Engine.ResetHooks += () => s_Selectables.Clear();
        }

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        private bool isPointerInside;
        private bool hasSelection;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        // Turning it off while selected clears the selection, as in Unity.
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable && GroupsAllowInteraction();
        }

        // An enabled CanvasGroup that is not interactable, on this object or a parent up to one
        // that ignores its parents, blocks interaction.
        private bool GroupsAllowInteraction()
        {
            Transform t = transform;
            while (t != null)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    return true;
                }
                t = t.parent;
            }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            isPointerInside = false;
            hasSelection = false;
            base.OnDisable();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Scores each other enabled, interactable, navigable selectable by the dot product with the
        // direction over the squared distance, from this one's point on its rect edge.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
            float maxScore = float.NegativeInfinity;
            Selectable bestPick = null;
            // Unity's wrap-around navigation option has no counterpart here. When nothing lies in
            // the direction, the result is null.
            foreach (Selectable sel in s_Selectables)
            {
                if (sel == this || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                RectTransform selRect = sel.transform as RectTransform;
                Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;
                float dot = Vector3.Dot(dir, myVector);
                if (dot <= 0)
                {
                    continue;
                }
                float score = dot / myVector.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }
            return bestPick;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }
            if (dir != Vector2.zero)
            {
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }
            return rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            return FindOn(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return FindOn(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
        }

        public virtual Selectable FindSelectableOnUp()
        {
            return FindOn(m_Navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return FindOn(m_Navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);
        }

        private Selectable FindOn(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return explicitTarget;
            }
            if ((m_Navigation.mode & axis) != 0)
            {
                return FindSelectable(transform.rotation * dir);
            }
            return null;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right:
                    Navigate(eventData, FindSelectableOnRight());
                    break;
                case MoveDirection.Up:
                    Navigate(eventData, FindSelectableOnUp());
                    break;
                case MoveDirection.Left:
                    Navigate(eventData, FindSelectableOnLeft());
                    break;
                case MoveDirection.Down:
                    Navigate(eventData, FindSelectableOnDown());
                    break;
            }
        }

        private void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive())
            {
                eventData.selectedObject = sel.gameObject;
            }
        }

        /// <summary>
        /// Entering, leaving, selecting and deselecting only set flags. Unity also runs the color,
        /// sprite-swap or animation transition for the new state.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
        }
    }
}
