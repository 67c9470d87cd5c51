/*
 * Keeps a reference to the element the behavior is attached to and copies that element's
 * BindingContext onto the behavior, so bindings declared on the behavior resolve against the
 * element's view model. Attaching copies any existing context and subscribes to context changes;
 * detaching unsubscribes.
 */
using System;
using Xamarin.Forms;

namespace StaffApp.Core.Behaviors.Base
{
    public class BindableBehavior<T> : Behavior<T>
      where T : BindableObject
    {
        T associatedObject;

        public T AssociatedObject
        {
            get => associatedObject;
            private set
            {
                if (Equals(associatedObject, value))
                    return;
                associatedObject = value;
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);

            AssociatedObject = visualElement;

            // A null context is not copied here; the behavior picks up a context only when the
            // element's BindingContextChanged fires.
            if (visualElement.BindingContext != null)
                BindingContext = visualElement.BindingContext;

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
