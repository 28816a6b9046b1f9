using UnityEngine;
using UnityEngine.UI;

namespace CalraRio
{
    /// <summary>
    /// Base class for the custom drawer of a IProperty.
    /// </summary>
    public abstract class PropertyDrawer<T> : PropertyDrawer where T : class, IProperty
    {
        /// <summary>
        /// Get the reference to the property this object is currently drawing.
        /// </summary>
        protected T reference {
            get {
                // Null when the stored property is not a T, even though the field itself holds a
                // value.
                return property as T;
            }
            set {
                property = value;
            }
        }
        /// <summary>
        /// Sets the IProperty that is represented by this drawer.
        /// </summary>
        public virtual void SetProperty(T property) {
            // Assigns the field directly instead of calling the base SetProperty, which would run
            // onSetPropertyDrawer and re-enter this method.
            this.reference = property;
            onSetProperty();
        }

        protected virtual void onSetProperty() { }

        /// <summary>
        /// Routes the untyped SetProperty to the typed one, so onSetProperty runs only when the new
        /// property is a T.
        /// </summary>
        protected override void onSetPropertyDrawer() {
			if(reference != null)
				SetProperty(reference);
        }
    }
	/// <summary>
    /// Base class for the custom drawer of a IProperty.
    /// </summary>
	public abstract class PropertyDrawer : MonoBehaviour {
		
        [SerializeField]
        protected Text FieldText = null;
        protected IProperty property = null;
        public Property Property {
            get {
                // Null when the stored IProperty is any other implementation.
                return property as Property;
            }
        }
        /// <summary>
        /// Refresh the read data from the property.
        /// </summary>
        public virtual void Refresh() { }
        /// <summary>
        /// Set the PropertyDrawer with a new IProperty.
        /// </summary>
        public virtual void SetProperty(IProperty property) {
            this.property = property;
            // Runs after the field is assigned so overrides see the new property.
            onSetPropertyDrawer();
        }

        protected virtual void onSetPropertyDrawer() { }

        public virtual void MarkAsDirty() { }
	}
}
