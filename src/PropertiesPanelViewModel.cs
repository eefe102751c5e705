/*
 * Tracks the selection on a designer canvas and opens the properties panel while any item is
 * selected. When an item is added, the class subscribes to changes of that item's IsSelected. If
 * the item's content control maps to a view model type in ViewModelToControlDictionary, it creates
 * that view model as the control's DataContext and connects it to the frame source when it accepts
 * frames. Created view models are kept, so Dispose can dispose them and unsubscribe them from
 * FramesReceived.
 */
using Calmelia.CanSnifferModel;
using OblaLia.CommunicationClassLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace CanSnifferWPF
{
    public class PropertiesPanelViewModel<T> : IDisposable, INotifyPropertyChanged where T : class
    {
        #region Fields

        private DesignerCanvas designerCanvas;
        private DesignerItem selectedItem;
        private bool isPropertiesPanelOpened;
        private IFrameDeliverable<T> frameDeliverable;
		/// <summary>
		/// Every view model instance created in OnItemAdded, kept until Dispose releases it.
		/// </summary>
		private List<Object> createdDataContexts = new List<object>();


		#region Events

		public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #endregion

        #region Properties

        public DesignerItem SelectedItem
        {
            get
            {
                return selectedItem;
            }
            private set
            {
                selectedItem = value;
                NotifyPropertyChange("SelectedItem");
            }
        }

        public bool IsPropertiesPanelOpened
        {
            get
            {
                return isPropertiesPanelOpened;
            }
            set
            {
                isPropertiesPanelOpened = value;
                NotifyPropertyChange("IsPropertiesPanelOpened");
            }
        }

        #endregion

        #region Constructor

        public PropertiesPanelViewModel(DesignerCanvas designerCanvas, IFrameDeliverable<T> frameDeliverable)
        {
            this.designerCanvas = designerCanvas;
            this.designerCanvas.ItemAdded += OnItemAdded;
            this.designerCanvas.ItemDeleted += OnItemDeleted;
            this.frameDeliverable = frameDeliverable;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only the selection handler is detached. The item's DataContext and its frame
        /// subscription are left in place.
        /// </summary>
        void OnItemDeleted(object sender, DesignerItemEventArgs e)
        {
            var prop = System.ComponentModel.DependencyPropertyDescriptor.
                FromProperty(DesignerItem.IsSelectedProperty, typeof(DesignerItem));
            if (prop != null)
            {
                prop.RemoveValueChanged(e.DesignerItem, OnSelectionChanged);
            }
        }

        void OnItemAdded(object sender, DesignerItemEventArgs e)
        {
            var prop = System.ComponentModel.DependencyPropertyDescriptor.
                FromProperty(DesignerItem.IsSelectedProperty, typeof(DesignerItem));
            if (prop != null)
            {
                // Removing before adding leaves exactly one subscription when the same item is
                // added more than once.
                prop.RemoveValueChanged(e.DesignerItem, OnSelectionChanged);
                prop.AddValueChanged(e.DesignerItem, OnSelectionChanged);
            }
            if (e.DesignerItem.Content is System.Windows.FrameworkElement)
            {
                Type tempViewModelType;
                // Looked up by the content's runtime type. A type with no entry keeps its existing
                // DataContext.
                if (ViewModelToControlDictionary.Dictionary.TryGetValue(e.DesignerItem.Content.GetType(), out tempViewModelType))
                {
                    // When the bound DataContext is not of the appropriate type, a new ViewModel of that type is instantiated and set as DataContext.
                    if ((e.DesignerItem.Content as FrameworkElement).DataContext?.GetType() != tempViewModelType)
                        try
                        {
                            // Needs a public parameterless constructor. Any failure here is caught
                            // below, and the DataContext is set to null.
                            var instanceToBind = Activator.CreateInstance(tempViewModelType);
							// GetFrames is subscribed only when a frame source was supplied and
							// the new instance implements IFrameGetable<T>.
							if (frameDeliverable != null)
								if (instanceToBind is IFrameGetable<T>)
									frameDeliverable.FramesReceived += (instanceToBind as IFrameGetable<T>).GetFrames;
							createdDataContexts.Add(instanceToBind);
							(e.DesignerItem.Content as FrameworkElement).DataContext = instanceToBind;
                        }
                        catch
                        {
                            (e.DesignerItem.Content as FrameworkElement).DataContext = null; //In this case the control will not be visualized
                        }
                }
            }
        }

        void OnSelectionChanged(object sender, EventArgs e)
        {
			// When several items are selected, the panel shows the first one in SelectedItems.
			if (designerCanvas.SelectedItems.Any())
            {
				SelectedItem = designerCanvas.SelectedItems.First();
                IsPropertiesPanelOpened = true;
            }
            else
            {
                SelectedItem = null;
                IsPropertiesPanelOpened = false;
            }
        }

        protected void NotifyPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Each created context is disposed if it is IDisposable, and it is unsubscribed from
        /// FramesReceived when it accepts frames. A call with disposing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var disposable in this.createdDataContexts)
                {
                    if (disposable is IDisposable)
                        (disposable as IDisposable).Dispose();
				if (frameDeliverable != null)
						if (disposable is IFrameGetable<T>)
							frameDeliverable.FramesReceived -= (disposable as IFrameGetable<T>).GetFrames;
                }
            }
        }

		#endregion Methods

	}
}
