using System;
using System.Collections.Generic;
using Teldelix.Combustion;
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Flow;
using Teldelix.Combustion.Input;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.Modes;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using Xunit;

namespace Dalvatia.Tests
{
	public class TestView : View
	{
		public bool animates;
		protected override void OnEnableInput(bool enable) { }
		protected override void OnAnimateOut()
		{
			if (!animates)
				base.OnAnimateOut();
		}
		public void FinishAnimateOut() => TriggerAnimatedOut();
	}

	public class CountingManager : BaseManager
	{
		public int updates;
		protected override void OnUpdate(ref float deltaTime) => updates++;
		protected override void OnDispose() { }
	}

	public class ReadyMode : Mode
	{
		public static List<string> log = new List<string>();
		public override void LoadAssets(params object[] args) { log.Add("load " + args[0]); MarkAsReady(); }
		protected override void OnDispose() => log.Add("dispose");
	}

	public class OtherMode : Mode
	{
		public override void LoadAssets(params object[] args) => MarkAsReady();
		protected override void OnDispose() { }
	}

	public class SlowMode : Mode
	{
		public static Action finish;
		public override void LoadAssets(params object[] args) => finish = MarkAsReady;
		protected override void OnDispose() => ReadyMode.log.Add("dispose slow");
	}

	public class Step : FlowStep
	{
		public bool fail;
		public int runs;
		public override void Execute(params object[] data)
		{
			IsRunning = true;
			runs++;
			if (fail) MarkAsFailed(); else MarkAsCompleted();
		}
	}

	public class FrameworkTests
	{
		public FrameworkTests() => Engine.Fresh();

		[Fact]
		public void AppControllerDrivesManagersAndTimersEachFrame()
		{
			AppController app = AppController.Instance;
			CountingManager manager = app.RegisterManager<CountingManager>();
			Assert.Null(app.RegisterManager<CountingManager>());
			var timer = (CountdownTimer)app.CreateTimer(Timer.CountdownTimer);
			int completed = 0;
			timer.Completed += t => completed++;
			timer.Restore(1f);
			timer.Start();

			Engine.Frames(3);
			Assert.Equal(3, manager.updates);
			EngineLoop.RunFor(1.5f);
			Assert.Equal(1, completed);
			Assert.False(timer.IsRunning);
		}

		[Fact]
		public void CountdownTimerPausesResumesAndCallsSecondListeners()
		{
			var timer = (CountdownTimer)AppController.Instance.CreateTimer(Timer.CountdownTimer);
			var seconds = new List<float>();
			timer.SubscribeOnce(2, t => seconds.Add(t.CurrentTime));
			timer.Restore(4f);
			timer.Start();
			EngineLoop.RunFor(1f);
			timer.Pause();
			EngineLoop.RunFor(5f);
			Assert.InRange(timer.CurrentTime, 2.9f, 3.1f);
			timer.Resume();
			EngineLoop.RunFor(1.2f);
			Assert.Single(seconds);
			timer.Reset();
			Assert.Equal(4f, timer.CurrentTime);
			timer.Dispose();
			Assert.Throws<InvalidOperationException>(() => timer.Start());
		}

		[Fact]
		public void AssetManagerLoadsResourcesIntoAGroup()
		{
			AssetManager assets = AppController.Instance.RegisterManager<AssetManager>();
			AssetGroup group = assets.GetAssetGroup("Tests");
			Asset[] loaded = null;
			assets.LoadResourceAssets(new[] { "Tests/Panel", "Tests/Missing" }, group, a => loaded = a);
			Engine.Until(() => loaded != null);

			Assert.Single(loaded);
			Assert.Same(group, assets.GetAssetGroup("Tests"));
			Assert.True(group.Contains("Tests/Panel"));
			Assert.NotNull(loaded[0].CastTo<TestView>());
			Assert.Same(assets.GetAssetGroup(AssetManager.MASTER_GROUP_NAME), assets.GetAssetGroup("master"));
		}

		[Fact]
		public void ViewManagerAddsAndRemovesViewsOnLayers()
		{
			ViewManager views = AppController.Instance.RegisterManager<ViewManager>();
			views.AddCanvas("UI", RenderMode.ScreenSpaceOverlay);
			Assert.NotNull(views.AddLayer("UI", "Screens"));
			Assert.Null(views.AddLayer("NoCanvas", "Other"));
			Assert.Throws<InvalidOperationException>(() => views.AddLayer("UI", "Screens"));

			var prefab = Resources.Load<TestView>("Tests/Panel");
			TestView first = views.AddView(prefab, "Screens");
			Assert.Same(first, views.AddView(prefab, "Screens"));
			TestView second = views.AddView(prefab, "Screens", true, "Second");
			second.animates = true;
			Assert.Equal("Second", second.name);
			Assert.Same(views.GetLayer("Screens"), first.Layer);

			Assert.True(views.RemoveView("Screens", "Panel"));
			Assert.True(views.RemoveView("Screens", "Second", true));
			Engine.Frames();
			Assert.True(first == null);
			Assert.NotNull(views.GetLayer("Screens").GetView("Second"));
			second.FinishAnimateOut();
			Engine.Frames();
			Assert.True(second == null);
			Assert.False(views.RemoveView("Screens", "Second"));

			TestView plain = views.AddView(prefab, "Screens");
			Assert.True(views.RemoveView("Screens", "Panel", true));
			Engine.Frames();
			Assert.True(plain == null);
		}

		[Fact]
		public void ModeManagerChangesModesAndDisposesTheOldOne()
		{
			ModeManager modes = AppController.Instance.RegisterManager<ModeManager>();
			ReadyMode.log.Clear();
			modes.ChangeMode<ReadyMode>("arg");
			Assert.IsType<ReadyMode>(modes.CurrentMode);
			modes.ChangeMode<OtherMode>();
			Assert.IsType<OtherMode>(modes.CurrentMode);
			// A change while the last one is still loading: the loading mode is let go.
			modes.ChangeMode<SlowMode>();
			modes.ChangeMode<ReadyMode>("again");
			SlowMode.finish();
			Assert.IsType<ReadyMode>(modes.CurrentMode);
			Assert.Equal(new[] { "load arg", "dispose", "dispose slow", "load again" }, ReadyMode.log);
		}

		[Fact]
		public void FlowControllerRunsStepsInOrderAndStopsAtAFailure()
		{
			var flow = new FlowController();
			Step a = new Step(), b = new Step();
			flow.AddStep(a);
			flow.AddStep(b);
			bool done = false;
			flow.Completed += () => done = true;
			flow.Execute();
			Assert.True(done);
			Assert.Equal(1, b.runs);

			var failing = new FlowController();
			Step bad = new Step { fail = true }, after = new Step();
			failing.AddStep(bad);
			failing.AddStep(after);
			bool failed = false;
			failing.Failed += () => failed = true;
			failing.Execute();
			Assert.True(failed);
			Assert.Equal(0, after.runs);
			bad.fail = false;
			failing.Reset();
			failing.Execute();
			Assert.Equal((1, 2), (after.runs, bad.runs));
		}

		[Fact]
		public void LocalizationReplacesTokensAndMarksMissingKeys()
		{
			Assert.True(LocalizationService.LoadLanguageData("xx-test", true));
			Assert.Equal("Hello Ann, you have 3 coins",
				LocalizationService.GetText("GREETING", new Token("name", "Ann"), new Token("count", "3")));
			Assert.Equal("$nothing$", LocalizationService.GetText("nothing"));
			Assert.False(LocalizationService.LoadLanguageData("zz-none"));
		}

		[Fact]
		public void EventObserversCallSubscribersAndForgetOneShots()
		{
			var observer = new MultiEventObserver<int>();
			int calls = 0, once = 0;
			EventHandler each = (s, e) => calls++;
			observer.Subscribe(1, each);
			observer.SubscribeOnce(1, (s, e) => once++);
			observer.Call(1, this, EventArgs.Empty);
			observer.Call(1, this, EventArgs.Empty);
			observer.Call(2, this, EventArgs.Empty);
			Assert.Equal(2, calls);
			Assert.Equal(1, once);

			// A handler that unsubscribes itself costs the next one nothing, and one it adds is called in the same Call.
			var order = new List<string>();
			EventHandler self = null, added = (s, e) => order.Add("added");
			self = (s, e) => { order.Add("self"); observer.Unsubscribe(3, self); observer.Subscribe(3, added); };
			observer.Subscribe(3, self);
			observer.Subscribe(3, (s, e) => order.Add("next"));
			observer.Call(3, this, EventArgs.Empty);
			Assert.Equal(new[] { "self", "next", "added" }, order);

			var arg = new EventObserverArg1<bool>();
			order.Clear();
			EventObserverArg1<bool>.Handler argSelf = null, argAdded = v => order.Add("added");
			argSelf = v => { order.Add("self"); arg.Unsubscribe(argSelf); arg.Subscribe(argAdded); };
			arg.Subscribe(argSelf);
			arg.Subscribe(v => order.Add("next"));
			arg.Call(true);
			Assert.Equal(new[] { "self", "next", "added" }, order);
		}

		[Fact]
		public void CoroutineUtilsCallsTheMethodAfterTheWait()
		{
			string got = null;
			CoroutineUtils.Instance.WaitAndCallMethod(s => got = s, "done", 1f);
			EngineLoop.RunFor(0.5f);
			Assert.Null(got);
			EngineLoop.RunFor(0.6f);
			Assert.Equal("done", got);
		}
	
		[Fact]
		public void PinchInputProcessorEndsAPinchOnItsSecondFrameAndStartsTheNext()
		{
			InputManager input = AppController.Instance.RegisterManager<InputManager>();
			PinchInputProcessor pinch = input.RegisterProcessor<PinchInputProcessor>();
			pinch.AllowActivationOnStandalone = true;
			Input.multiTouchEnabled = true;
			var seen = new List<string>();
			pinch.Subscribe(PinchEventArgs.PinchType.Start, (s, e) => seen.Add("start " + ((PinchEventArgs)e).Size));
			pinch.Subscribe(PinchEventArgs.PinchType.Move, (s, e) => seen.Add("move"));
			pinch.Subscribe(PinchEventArgs.PinchType.End, (s, e) => seen.Add("end"));
			Touch Finger(int id, float x, TouchPhase phase) => new Touch { fingerId = id, position = new Vector2(x, 0), phase = phase };

			Input.SetTouches(Finger(0, 100, TouchPhase.Began), Finger(1, 300, TouchPhase.Began));
			Engine.Frames();
			Input.SetTouches(Finger(0, 100, TouchPhase.Ended), Finger(1, 300, TouchPhase.Ended));
			Engine.Frames();
			Input.SetTouches(Finger(0, 0, TouchPhase.Began), Finger(1, 60, TouchPhase.Began));
			Engine.Frames();
			Input.SetTouches();
			Assert.Equal(new[] { "start 100", "end", "start 30" }, seen);
		}
	}
}
