/*
 * Moves focus to a bindable TargetElement when the user completes the attached Entry, for example
 * by pressing Return. Subscribing after the base attach means AssociatedObject is already set.
 * Detaching removes the handler before the base clears it.
 */
using System;
using Xamarin.Forms;

namespace LIMS.Behavior
{
    public class SetFocusOnEntryBehavior : BehaviorBase<Entry>
    {
        public VisualElement TargetElement
        {
            get => (VisualElement)GetValue(TargetElementProperty);
            set => SetValue(TargetElementProperty, value);
        }

        public static readonly BindableProperty TargetElementProperty = BindableProperty.Create(nameof(TargetElement), typeof(VisualElement), typeof(SetFocusOnEntryBehavior));

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject.Completed += Entry_Completed;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            AssociatedObject.Completed -= Entry_Completed;
            base.OnDetachingFrom(bindable);
        }

        void Entry_Completed(object sender, EventArgs e)
        {
            // With no target set, completing the entry does nothing.
            TargetElement?.Focus();
        }
    }
}
