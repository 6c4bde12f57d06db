/*
 * Builds a tree of 2D controls. Each control keeps its children, its own position and size, a
 * docking mode and a sprite layer depth. Loading and rendering walk the tree recursively. A
 * control's on-screen rectangle is worked out again from its parent's rectangle, or from the
 * viewport for a root control, every time it is read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alrotec.XEngine.Screen.Controls {
	public abstract class ScreenControl {
		#region Variables
		private DockingModes dockMode = DockingModes.TopLeft;

		private List<ScreenControl> controls;
		private float ypos;
		private float xpos;
		private float width;
		private float height;

		private bool visible = true;
		private Rectangle rect;
		private ScreenControl parentControl;

		private SpriteSortMode spriteSortMode;
		private SpriteBlendMode spriteBlendMode = SpriteBlendMode.AlphaBlend;
		private SaveStateMode saveStateMode;

		private float layerDepth;
		/// <summary>
		/// Shared by all controls. Each new control takes the current value as its depth and then
		/// raises it by 0.001, capped at 1, so once the cap is reached every later control gets
		/// depth 1.
		/// </summary>
		protected static float maxLayerDepth;


		#endregion
		#region Properties
		public enum DockingModes {
			Top, TopLeft, TopRight, Left, Right, Bottom, BottomLeft, BottomRight, Fill
		}

		public bool Visible {
			get { return visible; }
			set { visible = value; }
		}
		/// <summary>
		/// The list takes duplicates, so a control added twice is also rendered and loaded twice.
		/// </summary>
		public void AddChildControl(ScreenControl control) {
			controls.Add(control);
			control.setParent(this);
		}


		/// <summary>
		/// By default a control covers the whole viewport. This needs the engine's graphics device
		/// to exist before any control is constructed.
		/// </summary>
		public ScreenControl() {
			controls = new List<ScreenControl>();
			xpos = 0;
			ypos = 0;
			width = Engine.Instance.GraphicDeviceManager.GraphicsDevice.Viewport.Width;
			height=Engine.Instance.GraphicDeviceManager.GraphicsDevice.Viewport.Height;

			layerDepth = maxLayerDepth;
			maxLayerDepth += 0.001f;
			if (maxLayerDepth > 1) {
				maxLayerDepth = 1;
			}
		}

		public ScreenControl Parent { get { return parentControl; } }

		internal void setParent(ScreenControl parent) {
			parentControl = parent;
		}

		public SpriteBlendMode SpriteBlendMode { get { return spriteBlendMode; } set { spriteBlendMode = value; } }
		public SpriteSortMode SpriteSortMode { get { return spriteSortMode; } set { spriteSortMode = value; } }
		public SaveStateMode SaveStateMode { get { return saveStateMode; } set { saveStateMode = value; } }

		/// <summary>
		/// Children render before their parent, and each control runs its own Begin/End, so layer
		/// depth sorts sprites only within one control's batch. A hidden control also hides
		/// everything under it.
		/// </summary>
		public void Render(GraphicsDevice device, SpriteBatch spriteBatch) {
			if (visible) {
				foreach (ScreenControl sc in controls) {
					sc.Render(device, spriteBatch);
				}
				spriteBatch.Begin(spriteBlendMode, spriteSortMode, saveStateMode);
				OnRender(device, spriteBatch);
				spriteBatch.End();
			}
		}

		protected abstract void OnRender(GraphicsDevice device, SpriteBatch spriteBatch);

		/// <summary>
		/// A parent's content is loaded before its children's.
		/// </summary>
		public void LoadGraphicsContent(GraphicsDevice myDevice, ContentManager myLoader) {
			OnLoadGraphicContent(myDevice, myLoader);

			foreach (ScreenControl sc in controls) {
				sc.LoadGraphicsContent(myDevice, myLoader);
			}
		}
		protected abstract void OnLoadGraphicContent(GraphicsDevice myDevice, ContentManager myLoader);



		public float Y { get { return ypos; } set { ypos = value; } }
		public float X { get { return xpos; } set { xpos = value; } }
		public float Width { get { return width; } set { width = value; } }
		public float Height { get { return height; } set { height = value; } }
		public DockingModes DockMode { get { return dockMode; } set { dockMode = value; } }

		/// <summary>
		/// The edge modes stretch across the parent and ignore X and Y. Fill copies the parent
		/// rectangle. The corner modes use X and Y as an inward offset from that corner. For
		/// example, in an 800x600 parent at 0,0, BottomRight with a size of 100x50, X 10 and Y 20
		/// gives a rectangle at (690, 530).
		/// </summary>
		private void computeRect() {

			Rectangle parentRect = new Rectangle(
				0,
				0,
				Engine.Instance.GraphicDeviceManager.GraphicsDevice.Viewport.Width,
				Engine.Instance.GraphicDeviceManager.GraphicsDevice.Viewport.Height);

			if( parentControl!=null) {
				parentRect = parentControl.Rect;
			}

			switch( dockMode) {
				case DockingModes.Top:
				rect = new Rectangle(parentRect.X, parentRect.Y, parentRect.Width, (int)height);
				break;
				case DockingModes.Bottom:
				rect = new Rectangle(parentRect.X, (int)(parentRect.Top+parentRect.Height - height), parentRect.Width, (int)height);
				break;
				case DockingModes.Left:
				rect = new Rectangle(parentRect.X, parentRect.Y, (int)width, parentRect.Height);
				break;
				case DockingModes.Right:
				rect = new Rectangle((int)(parentRect.X + parentRect.Width-width), parentRect.Y, (int)width, parentRect.Height);
				break;
				case DockingModes.Fill:
				rect = parentRect;
				break;
				case DockingModes.TopLeft:
				rect = new Rectangle((int)(X + parentRect.X), (int)(Y + parentRect.Y), (int)width, (int)height);
				break;
				case DockingModes.TopRight:
				rect = new Rectangle((int)(parentRect.X + parentRect.Width - (width + xpos)), (int)(Y + parentRect.Y), (int)width, (int)height);
				break;
				case DockingModes.BottomLeft:
				rect = new Rectangle((int)(X + parentRect.X), (int)(parentRect.Y + parentRect.Height - (height + ypos)), (int)width, (int)height);
				break;
				case DockingModes.BottomRight:
				rect = new Rectangle((int)(parentRect.X + parentRect.Width - (width + xpos)), (int)(parentRect.Y + parentRect.Height - (height + ypos)), (int)width, (int)height);
				break;
			}
		}


		public Rectangle Rect { get { computeRect(); return rect; } }


		public float LayerDepth { get { return layerDepth; } set { layerDepth = value; } }

		#endregion
	}
}
