/*
 * Owns the UI scaffolding: one shared EventSystem, canvases keyed by name, and layers keyed by
 * name beneath them. Canvases are built from scratch or from a prefab, and layers are created or
 * instantiated under a named canvas. Views are added or removed by routing to the layer found by
 * name. Every layer it registers has its four view events relayed to the manager's own events, so
 * listeners subscribe once here. Disposal destroys the event system, then all layers, then all
 * canvases, and clears the subscribers.
 */
using System;
using System.Collections.Generic;

using Teldelix.Combustion.Attributes;
using Teldelix.Combustion.UI;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Teldelix.Combustion.Managers
{
	[BoilerplateDescription("Add and remove Canvases, layers and views.")]
	public sealed class ViewManager : BaseManager
		{
			//events
		public event Action<Layer, View> ViewAdded;
		public event Action<Layer, View> ViewClosed;
		public event Action<Layer, View> ViewAnimatedIn;
		public event Action<Layer, View> ViewAnimatedOut;
			
			
			//properties
		public EventSystem EventSystem	{ get { return _eventSystem; } }


			//fields
		private readonly EventSystem					_eventSystem;

		private readonly Dictionary<string, Canvas>		_canvases	=
			new Dictionary<string, Canvas>();
		
		private readonly Dictionary<string, Layer>		_layers		=
			new Dictionary<string, Layer>();


			//methods
		public ViewManager()
		{
				//Reuse an existing event system or make one
			EventSystem eventSystem = GameObject.FindObjectOfType<EventSystem>();

			// When the scene has no EventSystem, one is built with both standalone and touch input
			// modules; either way it is kept across scene loads.
			if(eventSystem == null)
			{
				GameObject o = new GameObject("EventSystem");

				eventSystem = o.AddComponent<EventSystem>();
				o.AddComponent<StandaloneInputModule>();
				o.AddComponent<TouchInputModule>();
			}

			_eventSystem = eventSystem;

			GameObject.DontDestroyOnLoad(_eventSystem.gameObject);
		}

		protected override void OnDispose()
		{
			if(_eventSystem != null)
			{
				// The event system is destroyed even when it was found in the scene rather than
				// created here.
				GameObject.Destroy(_eventSystem.gameObject);
			}

			foreach(var kvp in _layers)
			{
				// Entries whose objects Unity has already destroyed compare equal to null and are
				// skipped.
				if(kvp.Value == null)
				{
					continue;
				}

				GameObject.Destroy(kvp.Value.gameObject);
			}

			_layers.Clear();

			foreach(var kvp in _canvases)
			{
				if(kvp.Value == null)
				{
					continue;
				}

				GameObject.Destroy(kvp.Value.gameObject);
			}

			_canvases.Clear();

			ViewAdded			= null;
			ViewClosed			= null;
			ViewAnimatedIn		= null;
			ViewAnimatedOut		= null;
		}
		
		public Canvas AddCanvas(string name, RenderMode renderMode, bool persistent = true)
		{
			if(IsDisposed)
			{
				return null;
			}

			if(string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
				
			// Canvas names must be unique; a repeat throws instead of replacing the existing
			// canvas.
			if(_canvases.ContainsKey(name))
			{
				throw new InvalidOperationException(string.Format("Canvas with the same name already exists - '{0}'.", name));
			}
				
			//Make a new GameObject
			GameObject o = new GameObject(name);
				
				//Add the requried components from Unity
			Canvas c = o.AddComponent<Canvas>();
			// The scaler and raycaster are added alongside the Canvas, so the canvas scales and
			// its graphics can be hit by EventSystem raycasts.
			o.AddComponent<CanvasScaler>();
			o.AddComponent<GraphicRaycaster>();
				
				//Persist?
			if(persistent) GameObject.DontDestroyOnLoad(o);
				
			c.renderMode = renderMode;
			
			_canvases.Add(name, c);
			
			return c;
		}
		
		public Canvas AddCanvas(Canvas prefab, bool persistent = true)
		{
			if(IsDisposed)
			{
				return null;
			}

			if(prefab == null) throw new ArgumentNullException("prefab");
			
			if(_canvases.ContainsKey(prefab.name))
			{
				throw new InvalidOperationException(string.Format("Canvas with the same name already exists - '{0}'.", prefab.name));
			}
			
			Canvas canvasCopy = GameObject.Instantiate(prefab);
			// Instantiate names the copy after the prefab with a Clone suffix, so the name is
			// reset to match the key it is stored under.
			canvasCopy.gameObject.name = prefab.name;
			
			// Layers already inside the prefab are registered by their GameObject names;
			// Dictionary.Add throws if one matches a layer that is already registered.
			Layer[] layerArray = canvasCopy.gameObject.GetComponentsInChildren<Layer>();
			
			for(int i = 0; i < layerArray.Length; i++)
			{
				Layer l = layerArray[i];
				
				l.ViewAdded			+= OnViewAdded;
				l.ViewClosed		+= OnViewClosed;
				l.ViewAnimatedIn	+= OnViewAnimatedIn;
				l.ViewAnimatedOut	+= OnViewAnimatedOut;
				
				// A layer that already names a canvas keeps it; only unset ones are pointed at
				// this copy.
				if(l.Canvas == null)
				{
					l.Canvas = canvasCopy;
				}
				
				_layers.Add(l.gameObject.name, l);
			}
			
			if(persistent) GameObject.DontDestroyOnLoad(canvasCopy.gameObject);
				
			_canvases.Add(prefab.name, canvasCopy);
				
			return canvasCopy;
		}
		
		public Layer AddLayer(string canvasName, string name)
		{
			if(IsDisposed)
			{
				return null;
			}

			if(string.IsNullOrEmpty(canvasName)) throw new ArgumentNullException("canvasName");

			// Layer names are unique across all canvases, not per canvas, since one dictionary
			// holds them all.
			if(_layers.ContainsKey(name))
			{
				throw new InvalidOperationException(string.Format("Can't add layer: '{0}'. A layer with that name already exists.", name));
			}

			Canvas aCanvas;

			// An unknown canvas name yields null and creates nothing.
			if(_canvases.TryGetValue(canvasName, out aCanvas))
			{
				//Make a new GameObject for the layer
				GameObject o = new GameObject(name)
					{
					layer = aCanvas.gameObject.layer
					};
				
				//Add a rect transform so we can fill or remove space as needed
				RectTransform rTransform	= o.AddComponent<RectTransform>();
				// Anchors spanning 0 to 1 with zero offsets stretch the layer to fill its canvas
				// exactly.
				rTransform.anchorMin		= new Vector2(0.0f, 0.0f);
				rTransform.anchorMax		= new Vector2(1.0f, 1.0f);
				rTransform.offsetMin		= new Vector2(0.0f, 0.0f);
				rTransform.offsetMax		= new Vector2(0.0f, 0.0f);

				//Add the required component, and configure the layer
				Layer layer					= o.AddComponent<Layer>();

				layer.ViewAdded				+= OnViewAdded;
				layer.ViewClosed			+= OnViewClosed;
				layer.ViewAnimatedIn		+= OnViewAnimatedIn;
				layer.ViewAnimatedOut		+= OnViewAnimatedOut;

				// With worldPositionStays set to false, the stretched local layout is kept instead
				// of the world placement.
				layer.transform.SetParent(aCanvas.transform, false);
				layer.Canvas				= aCanvas;

				_layers.Add(name, layer);

				return layer;
			}

			return null;
		}

		public Layer AddLayer(string canvasName, Layer prefab)
		{
			if(IsDisposed)
			{
				return null;
			}

			if(string.IsNullOrEmpty(canvasName)) throw new ArgumentNullException("canvasName");

			if(_layers.ContainsKey(prefab.name))
			{
				throw new InvalidOperationException(string.Format("Can't add layer: '{0}'. A layer with that name already exists.", prefab.name));
			}

			Canvas aCanvas;

			if(_canvases.TryGetValue(canvasName, out aCanvas))
			{
				Layer layerCopy					= GameObject.Instantiate(prefab);
				layerCopy.gameObject.name		= prefab.name;

				layerCopy.ViewAdded				+= OnViewAdded;
				layerCopy.ViewClosed			+= OnViewClosed;
				layerCopy.ViewAnimatedIn		+= OnViewAnimatedIn;
				layerCopy.ViewAnimatedOut		+= OnViewAnimatedOut;
				
				// The copy takes the canvas's Unity layer, matching what the other AddLayer
				// overload does for layers it creates.
				layerCopy.gameObject.layer	= aCanvas.gameObject.layer;
				layerCopy.transform.SetParent(aCanvas.transform, false);
				layerCopy.Canvas			= aCanvas;

				_layers.Add(prefab.name, layerCopy);

				return layerCopy;
			}

			return null;
		}
		
		public Layer GetLayer(string layerName)
		{
			if(IsDisposed)
			{
				return null;
			}

			if(string.IsNullOrEmpty(layerName))
			{
				throw new ArgumentNullException("layerName");
			}

			Layer layer;
			
			if(_layers.TryGetValue(layerName, out layer))
			{
				return layer;
			}

			return null;
		}
		
		public T AddView<T>(T prefab, string layerName, bool animateIn = false, string nameOverride = "")
			where T : View
		{
			if(IsDisposed)
			{
				return null;
			}
			
			// GetLayer throws on an empty layer name and returns null for an unknown one, in which
			// case this returns null without adding the view.
			Layer l = GetLayer(layerName);
			
			return ((l != null) ? l.AddView<T>(prefab, animateIn, nameOverride) : null);
		}
		
		public bool RemoveView(string layerName, string viewName, bool animateOut = false)
		{
			if(IsDisposed)
			{
				return false;
			}

			Layer l = GetLayer(layerName);
			
			// An unknown layer gives false; otherwise the layer decides whether the view was
			// removed.
			return ((l != null) ? l.RemoveView(viewName, animateOut) : false);
		}
		
		public Canvas GetCanvas(string canvasName)
		{
			if(IsDisposed)
			{
				return null;
			}

			if(string.IsNullOrEmpty(canvasName)) throw new ArgumentNullException("canvasName");

			Canvas aCanvas;

			if(_canvases.TryGetValue(canvasName, out aCanvas))
			{
				return aCanvas;
			}

			return null;
		}
		
		/// <summary>
		/// Relay handlers for the layer events; each forwards to the matching public event only
		/// when it has subscribers.
		/// </summary>
		private void OnViewAdded(Layer layer, View view)
		{
			if(ViewAdded != null)
			{
				ViewAdded(layer, view);
			}
		}

		private void OnViewClosed(Layer layer, View view)
		{
			if(ViewClosed != null)
			{
				ViewClosed(layer, view);
			}
		}

		private void OnViewAnimatedIn(Layer layer, View view)
		{
			if(ViewAnimatedIn != null)
			{
				ViewAnimatedIn(layer, view);
			}
		}

		private void OnViewAnimatedOut(Layer layer, View view)
		{
			if(ViewAnimatedOut != null)
			{
				ViewAnimatedOut(layer, view);
			}
		}
	}
}
