/*
 * Checks how voice command receivers turn heard phrases into button taps, row selections, key
 * presses and soft-keyboard changes. Screens are registered either by pushing them on a stack that
 * the canvas's own receiver listens to, or by adding their root to a separate
 * FNVoiceCommandReceiver. Phrases are then fed through VuzixSpeechClient.Current.Hear. Each test
 * gives its receiver an Activity before hearing anything and sets it back to null at the end, and
 * the canvas receiver is first cleared of screens left by earlier tests that share the fixture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.App;
using Com.Vuzix.Sdk.Speechrecognitionservice;
using IxlaRel.OpenGL.UI;
using IxlaRel.OpenGL.UI.Controls;
using Xunit;

namespace IxlaRel.OpenGL.UI.Tests
{
    [Collection("Canvas")]
    public class VoiceCommandTests
    {
        private readonly CanvasFixture fixture;

        public VoiceCommandTests(CanvasFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The result tells whether a registered command took the phrase, which the true and false
        /// asserts below rely on; active passes on whether the recognizer reports itself active.
        /// </summary>
        private static bool Hear(string phrase, bool? active = null)
        {
            return VuzixSpeechClient.Current.Hear(phrase, active);
        }

        // A focused panel in the root that records the keys it gets.
        private List<FNKeyCode> KeyPanel()
        {
            var keys = new List<FNKeyCode>();
            var panel = new FNControl(fixture.Canvas, "keyPanel", new Rectangle(0, 0, 50, 50));
            fixture.Canvas.RootControl.Add(panel);
            panel.CanFocus = true;
            // Focus makes the panel the target of the key presses that the receiver sends for
            // phrases such as go up.
            panel.HasFocus = true;
            panel.KeyInput += (sender, e) => keys.Add(((FNKeyInput)e.Input).Key);
            return keys;
        }

        // A root with numbered buttons of the given titles, in the canvas.
        private FNControl Screen(params string[] titles)
        {
            var root = new FNControl(fixture.Canvas, "voiceScreen", new Rectangle(0, 0, 400, 300));
            fixture.Canvas.RootControl.Add(root);
            for (var ii = 0; ii < titles.Length; ii++)
                root.Add(new FNButton(fixture.Canvas, "button" + ii, titles[ii]) { Frame = new Rectangle(10 + ii * 100, 100, 80, 40) });
            // The buttons sit 100 apart from x 10, and NumberTooltips numbers them in order, so
            // item one is the first title and item two the second.
            root.NumberTooltips();
            return root;
        }

        // A stack filling the canvas, whose screens the canvas's receiver hears, as a program joins them.
        private FNStackContainer ListeningStack()
        {
            var canvas = fixture.Canvas;
            var receiver = canvas.VoiceCommandReceiver;
            // forget the screens of other tests
            foreach (var old in receiver.Commands.Select((c) => c.RootControl).Where((c) => c != null).Distinct().ToList())
                receiver.Remove(old);
            receiver.Activity = new Activity();
            var stack = new FNStackContainer(canvas, "voiceStack");
            canvas.RootControl.Add(stack);
            // The stack covers the whole root control, so each pushed screen gets the full canvas
            // area.
            stack.Frame = canvas.RootControl.Frame;
            return stack;
        }

        [Fact]
        public void HearingItemOneTapsTheNumberedButton()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var receiver = canvas.VoiceCommandReceiver;
                var stack = ListeningStack();
                var screen = new FNControl(canvas, "voiceScreen", Rectangle.Empty, Color.White);
                var button = new FNButton(canvas, "saveButton", "Save") { Frame = new Rectangle(150, 120, 100, 40) };
                screen.Add(button);
                var tapped = 0;
                button.Tapped += (sender, e) => tapped++;
                // Pushing the screen registers its button with the canvas receiver under the
                // number 1.
                stack.Push(screen);

                Assert.True(Hear("item one"));
                Assert.Equal(1, tapped);

                // Removing the stack and the Activity leaves the shared canvas receiver empty for
                // the tests that follow.
                receiver.Remove(stack);
                receiver.Activity = null;
            });
        }

        [Fact]
        public void PushedTreeRowsAnswerToTheirDrawnNumbers()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var receiver = canvas.VoiceCommandReceiver;
                var stack = ListeningStack();
                var screen = new FNControl(canvas, "treeScreen", Rectangle.Empty, Color.White);
                var tree = new FNTree(canvas, "tree") { Frame = new Rectangle(0, 0, 300, 200) };
                var fruit = new FNTreeNode("Fruit") { Expanded = true };
                var apple = new FNTreeNode("Apple");
                fruit.Nodes.Add(apple);
                tree.Nodes.Add(fruit);
                screen.Add(tree);
                stack.Push(screen);

                // the rows: Fruit 1, its expand button 2, Apple 3
                Assert.Equal(3, tree.Controls.OfType<FNTreeRow>().Single((r) => r.Visible && r.Node == apple).Tooltip.Number);
                // Item three selects Apple's node rather than tapping an expand button.
                Assert.True(Hear("item three"));
                Assert.Same(apple, tree.SelectedNode);

                receiver.Remove(stack);
                receiver.Activity = null;
            });
        }

        [Fact]
        public void AddRegistersEachTitleOnceAndOnlyOnChange()
        {
            fixture.Run(() =>
            {
                // A receiver of its own, not the canvas's, so its commands are only those that
                // this test adds.
                var receiver = new FNVoiceCommandReceiver(fixture.Canvas);
                receiver.Activity = new Activity();
                var root = Screen("Delete", "Delete");
                var saved = 0;
                root.Controls[1].VoiceCommands.Add(new FNVoiceCommand("save all", (sender, e) => saved++, null));
                var changed = 0;
                receiver.CommandsChanged += (sender, e) => changed++;

                // Adding the root raises CommandsChanged once, however many commands it brings.
                receiver.Add(root);
                Assert.Equal(1, changed);
                // two buttons titled alike register the title once
                Assert.Equal(1, receiver.Commands.Count((c) => c.Command == "Delete"));
                // the second keeps its number
                var deleted = 0;
                root.Controls[1].Tapped += (sender, e) => deleted++;
                Assert.True(Hear("item two"));
                Assert.Equal(1, deleted);
                Assert.True(Hear("save all"));
                Assert.Equal(1, saved);
                // Adding the same root a second time changes nothing and raises no event.
                receiver.Add(root);
                Assert.Equal(1, changed);

                receiver.Remove(root);
                Assert.Equal(2, changed);
                // Removing the root drops its numbers and titles alike.
                Assert.False(Hear("item one"));
                Assert.False(Hear("delete"));
                receiver.Activity = null;
            });
        }

        [Fact]
        public void KeyboardCommandsSwapAndComeBackEvenWithoutAClient()
        {
            fixture.Run(() =>
            {
                var keys = KeyPanel();
                var receiver = new FNVoiceCommandReceiver(fixture.Canvas);
                receiver.Activity = new Activity();
                var root = Screen("Save");
                var oks = 0;
                root.Controls[0].VoiceCommands.Add(new FNVoiceCommand("OK", (sender, e) => oks++, null));
                receiver.Add(root);

                // In keyboard mode the phrases become Android key codes handed to the speech
                // client: okay sends Enter, and neither the panel nor the OK command receives
                // anything.
                receiver.AddKeyboardCommands();
                Hear("go up");
                Hear("okay");
                Assert.Equal((int)Android.Views.Keycode.Enter, VuzixSpeechClient.Current.LastKeycode);
                Assert.Empty(keys);
                Assert.Equal(0, oks);
                // Leaving keyboard mode brings back the app's own handling: go up reaches the
                // focused panel as Up, and okay triggers the OK command.
                receiver.RemoveKeyboardCommands();
                Hear("go up");
                Hear("okay");
                Assert.Equal("Up", string.Join(",", keys));
                Assert.Equal(1, oks);

                // keyboard mode left while there is no client
                receiver.AddKeyboardCommands();
                receiver.Activity = null;
                receiver.RemoveKeyboardCommands();
                receiver.Activity = new Activity();
                // Keyboard mode was left while the Activity was null, and these phrases show that
                // the app's handling still returned once a new Activity was set.
                Hear("move down");
                Hear("okay");
                Assert.Equal("Up,Down", string.Join(",", keys));
                Assert.Equal(2, oks);

                // Show keyboard and hide keyboard drive the canvas's soft input; once those
                // commands are removed, the phrase is no longer taken.
                receiver.AddShowHideKeyboardCommands();
                Hear("show keyboard");
                Assert.True(fixture.Canvas.SoftInput.Shown);
                Hear("hide keyboard");
                Assert.False(fixture.Canvas.SoftInput.Shown);
                receiver.RemoveShowHideKeyboardCommands();
                Assert.False(Hear("show keyboard"));
                receiver.Activity = null;
            });
        }

        [Fact]
        public void PushSavesAndPopRestoresTheCommands()
        {
            fixture.Run(() =>
            {
                var receiver = new FNVoiceCommandReceiver(fixture.Canvas);
                receiver.Activity = new Activity();
                var root = Screen("Save");
                var tapped = 0;
                root.Controls[0].Tapped += (sender, e) => tapped++;
                receiver.Add(root);
                var count = receiver.Commands.Count;

                // Push sets the current commands aside, so the numbered button no longer answers
                // while next is still heard. Pop restores the same number of commands, and save
                // again taps the button titled Save.
                receiver.Push();
                Assert.False(Hear("item one"));
                Assert.True(Hear("next"));
                receiver.Pop();
                Assert.Equal(count, receiver.Commands.Count);
                Assert.True(Hear("save"));
                Assert.Equal(1, tapped);
                receiver.Activity = null;
            });
        }

        [Fact]
        public void ScrollingRepeatsUntilStoppedAndEndsWithItsActivity()
        {
            fixture.Run(() =>
            {
                var canvas = fixture.Canvas;
                var keys = KeyPanel();
                var receiver = new FNVoiceCommandReceiver(canvas);
                // no activity yet: no timer to start
                receiver.StartScrolling(FNKeyCode.PageDown);
                receiver.Activity = new Activity();
                // The list is emptied once the Activity is set, so the counts below come from the
                // voice commands alone.
                keys.Clear();

                Hear("scroll down");
                // After 0.81 seconds of frames, scroll down has sent Down twice because the key
                // repeats.
                canvas.AdvanceFrame(0.81);
                Assert.Equal("Down,Down", string.Join(",", keys));
                // the recognizer has not said it is active
                Hear("stop");
                // Stop ends the repeat, so a further 0.81 seconds adds no key.
                canvas.AdvanceFrame(0.81);
                Assert.Equal(2, keys.Count);

                Hear("scroll up");
                // Scroll up sends one Up at once; replacing the Activity then ends the scrolling,
                // so the following frames repeat nothing.
                receiver.Activity = new Activity();
                canvas.AdvanceFrame(0.81);
                Assert.Equal("Down,Down,Up", string.Join(",", keys));
                receiver.Activity = null;
            });
        }
    }
}
