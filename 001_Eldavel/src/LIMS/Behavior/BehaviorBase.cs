/*
 * Base behavior that keeps the element it is attached to and keeps its own BindingContext equal to
 * that element's, so bindable properties on derived behaviors resolve against the same context.
 * Attaching copies the current context and subscribes to later changes. Detaching unsubscribes and
 * clears AssociatedObject.
 */
using System;
using Xamarin.Forms;

namespace LIMS.Behavior
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            // A null context is skipped here; the change handler copies it once the element gets
            // one.
            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // AssociatedObject is cleared only after unsubscribing, so this runs only while
            // attached.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
