/*
 * Shared core of an XR input layer. It provides a polling helper that awaits a condition, pausing
 * about one 60 fps frame between checks, and extension methods for transform hierarchy tests and
 * single-pass max/min selection. It also defines the enums and receiver interfaces through which
 * gaze, controller, touch, cursor and capture code exchange state. The interfaces hold no state of
 * their own, and implementers decide what each callback does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evritra.XR.Core
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public static class Timing
	{
		/// <summary>
		/// Value is in milliseconds: 1000 / 60 is about 16.67, one frame at 60 fps.
		/// </summary>
		private const float TIME_SPAN = 16.67f; //60fps

		public static TimeSpan NextFrame => TimeSpan.FromMilliseconds(TIME_SPAN);

		public static async Task<bool> UntilAsync(Func<bool> predicate)
		{
			// The predicate is checked before any delay, so a condition already true returns at
			// once; otherwise the loop waits indefinitely until it turns true, since no timeout or
			// cancellation is taken.
			while(!predicate()) { await Task.Delay(NextFrame); }
			// The result is always true and only signals completion.
			return true;
		}

		public static async Task<bool> WhileAsync(Func<bool> predicate)
		{
			// Mirror of UntilAsync: it polls while the predicate holds and returns immediately if
			// it is false at the first check.
			while(predicate()) { await Task.Delay(NextFrame); }
			return true;
		}
	}

	public static class ToolForUnity
	{
		public static bool IsParentOrChildOf(this Transform transform1, Transform transform2)
		{
			// True when either transform is an ancestor of the other; Unity's IsChildOf counts a
			// transform as its own child, so passing the same transform twice also gives true.
			return transform1.IsChildOf(transform2) || transform2.IsChildOf(transform1);
		}

		/// <summary>
		/// Walks the sequence once, keeping the first element and replacing it only when a later
		/// one compares strictly greater, so ties keep the earliest; for {3, 7, 7, 2} the first 7
		/// is returned.
		/// </summary>
		public static T MaxOfDefault<T>(this IEnumerable<T> items, IComparer<T> comparer = null)
		{
			if(items == null) throw new ArgumentNullException(nameof(items));
			comparer = comparer ?? Comparer<T>.Default;
			using var enumerator = items.GetEnumerator();
			// An empty sequence yields default(T) instead of throwing, e.g. 0 for int, which
			// cannot be told apart from a real zero result.
			if(!enumerator.MoveNext()) return default;
			var item = enumerator.Current;
			while(enumerator.MoveNext()) { if(comparer.Compare(item, enumerator.Current) < 0) item = enumerator.Current; }
			return item;
		}

		/// <summary>
		/// Same single pass with the comparison reversed; for {4, 1, 1, 9} the first 1 is kept.
		/// </summary>
		public static T MinOfDefault<T>(this IEnumerable<T> items, IComparer<T> comparer = null)
		{
			if(items == null) throw new ArgumentNullException(nameof(items));
			comparer = comparer ?? Comparer<T>.Default;
			using var enumerator = items.GetEnumerator();
			if(!enumerator.MoveNext()) return default;
			var item = enumerator.Current;
			while(enumerator.MoveNext()) { if(comparer.Compare(item, enumerator.Current) > 0) item = enumerator.Current; }
			return item;
		}
	}

	public enum A3GlassKey
	{
		/// <summary>
		/// Later members number on from 58, so KeyMinus is 59 and KeyCenterDoubleClick is 65.
		/// </summary>
		KeyPlus = 58,
		KeyMinus,
		KeyCenter,
		KeyCenterLongPress,
		KeyCenterPlusCombo,
		KeyCenterMinusCombo,
		KeyPlusMinusCombo,
		KeyCenterDoubleClick
	}

	public enum CaptureResolution
	{
		Default,
		HiResPhotoCapture,
		ImageProcessing,
		LowResolution
	}

	public enum ControllerConnectionState
	{
		/// <summary>
		/// Only these three values are named; OnConnectionStateChanged takes a plain int, so values
		/// matching no member can still arrive.
		/// </summary>
		STATE_INVALID = -1,
		/**控制器未连接 */
		STATE_DISCONNECTED = 0,
		// 已连接。
		STATE_ON_DEVICE_READY = 107
	}

	public enum GazeMode
	{
		Gaze,
		RepeatedGaze,
		ContinuousGaze
	}

	public enum HsbType
	{
		Hue,
		Saturation,
		Brightness
	}

	public interface ICaptureSource
	{
		Transform Camera { get; set; }
		Transform Focus { get; set; }

		int Width { get; }
		int Height { get; }
		Texture Texture { get; }

		int CropWidth { get; }
		int CropHeight { get; }
		Texture CroppedTexture { get; }

		int PreviewWidth { get; }
		int PreviewHeight { get; }
		Texture PreviewTexture { get; }

		CaptureResolution Resolution { get; set; }
		int Rotation { get; }

		void Enable();
		void Disable();
		void Dispose();

		Color32[] GetPixels();
		Color32[] GetCroppedPixels();
		void Initialize();
		bool IsEnabled();
		bool IsInitialized();
	}

	public interface IControllerInputEvent : IInputEvent
	{
		void OnBatteryChanged(float percent, bool charging);
		void OnConnectionStateChanged(int connState);
		void OnQuaternionChanged(float[] quaternion, int paramInt);
		void OnSingleKeyDown(int keycode);
		void OnSingleKeyUp(int keycode);
		void OnKeyLongPress(int keycode);
		void OnKeyDoubleClick(int keycode);
	}

	public interface ICursorStateChanged
	{
		void OnCursorEnabled();
		void OnCursorDisabled();
		void OnCursorEnter(GameObject enterObj, Vector3 position, bool reactable, bool clickable);
		void OnCursorHover(GameObject enterObj, Vector3 position, bool reactable);
		void OnCursorExit(GameObject leftObj, Vector3 position, bool reactable);
		void OnCursorDwell(float percent);
		void OnCursorIdle();
	}

	public interface IGazeInputEvent : IInputEvent
	{
		void OnCursorPosition(float x, float y, float z);
	}

	/// <summary>
	/// The base of the receivers that the gaze, controller and touch devices call.
	/// </summary>
	public interface IInputEvent
	{
	}

	public interface IPointerMoveHandler : IEventSystemHandler
	{
		void OnPointerMove(PointerEventData eventData);
	}

	public interface ITouchInputEvent : IInputEvent
	{
		void OnSingleTouch(float x, float y, int paramInt);
		void OnMultipleTouch(int count, float[][] points);
		void OnKeyEvent(int keycode, int paramInt);
	}

	public enum InputModuleType
	{
		MouseInput,
		Controller,
		Gaze
	}

	public struct InteractionEvent
	{
		/// <summary>
		/// A default-constructed event starts with Used false.
		/// </summary>
		public bool Used;
	}

	public enum InteractionType
	{
		Gaze,
		Touch
	}

	internal enum KeyEventState
	{
		SingleUp,
		SingleDown,
		DoubleClick,
		LongPress
	}

	public enum RainbowTextureType
	{
		HueSaturation,
		HueBrightness,
		SaturationBrightness
	}

	public enum RectPositionType
	{
		TopLeft,
		Center
	}

	public enum TargetPlatform
	{
		HoloLens,
		ThinkReality,
		Desktop,
		Handheld,
		Other,
		ThinkRealityA3
	}
}
