using System.Collections.Generic;
using System.ComponentModel;
using Calmelia.CanSnifferModel;
using System.Linq;

namespace CanSnifferWPF {
	/// <summary>
	/// Związane z zapisywaniem/odczytywaniem ładuje się w inferze.
	/// </summary>
	public class CurrentParameterGroupManager : INotifyPropertyChanged {
		/// <summary>
		/// Kiedy zmieni się chosenComposite:
		/// Remove: ze zmienionego composite - dodaje się do wszystkich removable - mogę to zrobić na początku i raz na zawsze.
		/// Add: do composite wszystkie removable - mogę to zrobić na starcie programu i pamiętać na zawsze (w tym nowo tworzonych zmiennych - opcjonalne)
		/// 
		/// Zmiana kolekcji -  usuwa ze wszystkich composite'ów i z tej kolekcji
		/// </summary>
		private ExtendableList parameterSenders;

		/// <summary>
		/// Wyświetlony composite.
		/// </summary>
		private Composite chosenComposite;
		public ExtendableList ParametersSenders {
			get { return parameterSenders; }
		}
		/// <summary>
		/// Wybrany Composite.
		/// </summary>
		public Composite ChosenComposite {
			get {
				return chosenComposite;
			}
			set {
				//odpinam komposity
				if( transmitComposite != null ) {
					transmitComposite.ComponentAdded -= OnAddComponent;
					transmitComposite.ComponentRemoved -= OnRemoveComponent;

					transmitComposite = null;
				}

				//czyszcze nieautonomiczne senderty
				ParameterSender removable;
				while( ( removable = parameterSenders.Collection.FirstOrDefault( x => x is ParameterSender && !( (ParameterSender)x ).Autonomic ) as ParameterSender ) != null ) {
					parameterSenders.Remove( removable );
				}


				chosenComposite = value;

				if( chosenComposite != null ) {
					var transmit = chosenComposite.ComponetsList.FirstOrDefault( x => x is SpecializedComposite && ( x as SpecializedComposite ).Type == ParameterTypes.Transmit ) as SpecializedComposite;
					if( transmit != null ) {

						transmitComposite = transmit;
						transmitComposite.ComponentAdded += OnAddComponent;
						transmitComposite.ComponentRemoved += OnRemoveComponent;

						foreach( var component in transmit.ComponetsList.Where( y => y is LeafWithParameter && ( y as LeafWithParameter ).Parameter.Type == ParameterTypes.Transmit ) ) {
							parameterSenders.Add( new ParameterSender( ( component as LeafWithParameter ).Parameter, frameLLCSender, false ) );
						}
					}
				}
				NotifyPropertyChange( "ChosenComposite" );
			}
		}

		private void OnRemoveComponent( object sender, ComponentEventArgs e ) {
			var leaf = e.Component as LeafWithParameter;
			if( leaf != null && leaf.Parameter.Type == ParameterTypes.Transmit ) {
				var toRemove = parameterSenders.Collection.FirstOrDefault( x => x is ParameterSender && ( x as ParameterSender ).Parameter == leaf.Parameter ) as ParameterSender;
				if( toRemove != null ) {
					parameterSenders.Remove( toRemove );
				}
			}
		}

		private void OnAddComponent( object sender, ComponentEventArgs e ) {
			var leaf = e.Component as LeafWithParameter;
			if( leaf != null ) {
				if( leaf.Parameter.Type == ParameterTypes.Transmit ) {
					parameterSenders.Add( new ParameterSender( leaf.Parameter, frameLLCSender, false ) );
				}
			}
		}

		/// <summary>
		/// Wyslanie frame/pakietu.
		/// </summary>
		private IFrameLLCSender frameLLCSender;

		public CurrentParameterGroupManager( IFrameLLCSender frameLLCSender, ExtendableList parameterSenders ) {
			this.frameLLCSender = frameLLCSender;
			this.parameterSenders = parameterSenders;
		}

		private SpecializedComposite transmitComposite;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChange( string propertyName ) {
			var dlg = PropertyChanged;
			if( dlg != null ) {
				dlg( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
	}
}
