// Stand-in for four game pads, on a machine that has none: four SDL virtual game controllers,
// attached in the very SDL library MonoGame loaded, so GamePad.GetState reads them as
// PlayerIndex.One..Four. Tests drive them with Hold/Release; the keyboard drives pads One and Two.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace VirtualInput
{
    public unsafe class VirtualGamePads : GameComponent
    {
        // SDL's game controller buttons 0..14, in order.
        static readonly Buttons[] SdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };

        // Keys of pads One and Two: stick up, down, left, right, then the buttons of KeyButtons.
        static readonly Keys[][] KeyTable =
        {
            new[] { Keys.W, Keys.S, Keys.A, Keys.D, Keys.J, Keys.K, Keys.U, Keys.I, Keys.Enter, Keys.Tab },
            new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right,
                    Keys.NumPad1, Keys.NumPad2, Keys.NumPad4, Keys.NumPad5, Keys.NumPad0, Keys.NumPad3 },
        };
        static readonly Buttons[] KeyButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back };

        readonly IntPtr[] pads = new IntPtr[4];
        readonly Buttons[] heldButtons = new Buttons[4];
        readonly Vector2[] heldSticks = new Vector2[4];
        readonly delegate* unmanaged<IntPtr, int, byte, int> setButton;
        readonly delegate* unmanaged<IntPtr, int, short, int> setAxis;
        readonly delegate* unmanaged<void> updateJoysticks;

        public VirtualGamePads(Game game)
            : base(game)
        {
            // A bare soname: the dynamic loader hands back the copy MonoGame already loaded.
            IntPtr sdl = NativeLibrary.Load("libSDL2-2.0.so.0");
            var attach = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
            var open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            setButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            setAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            updateJoysticks = (delegate* unmanaged<void>)NativeLibrary.GetExport(sdl, "SDL_JoystickUpdate");

            for (int i = 0; i < pads.Length; i++)
            {
                pads[i] = open(attach(1 /* SDL_JOYSTICK_TYPE_GAMECONTROLLER */, 6, 15, 0));
                // Triggers rest at -32768; at 0 they would read as half pressed.
                setAxis(pads[i], 4, short.MinValue);
                setAxis(pads[i], 5, short.MinValue);
            }
            updateJoysticks();
        }

        /// <summary>Holds these buttons and left stick (+Y is up, -1..1) on a pad until changed.</summary>
        public void Hold(PlayerIndex index, Buttons buttons, Vector2 leftStick)
        {
            heldButtons[(int)index] = buttons;
            heldSticks[(int)index] = leftStick;
        }

        public void Release(PlayerIndex index)
        {
            Hold(index, 0, Vector2.Zero);
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < pads.Length; i++)
            {
                Buttons buttons = heldButtons[i];
                Vector2 stick = heldSticks[i];
                if (i < KeyTable.Length)
                {
                    Keys[] keys = KeyTable[i];
                    stick.Y += (keyboard.IsKeyDown(keys[0]) ? 1 : 0) - (keyboard.IsKeyDown(keys[1]) ? 1 : 0);
                    stick.X += (keyboard.IsKeyDown(keys[3]) ? 1 : 0) - (keyboard.IsKeyDown(keys[2]) ? 1 : 0);
                    for (int k = 0; k < KeyButtons.Length; k++)
                        if (keyboard.IsKeyDown(keys[4 + k]))
                            buttons |= KeyButtons[k];
                }

                for (int b = 0; b < SdlButtons.Length; b++)
                    setButton(pads[i], b, (byte)((buttons & SdlButtons[b]) != 0 ? 1 : 0));
                // SDL's stick Y grows downwards.
                setAxis(pads[i], 0, ToAxis(stick.X));
                setAxis(pads[i], 1, ToAxis(-stick.Y));
            }
            // Makes the new state visible to GamePad.GetState in this frame.
            updateJoysticks();
        }

        static short ToAxis(float value)
        {
            value = MathHelper.Clamp(value, -1f, 1f);
            return (short)(value < 0 ? value * 32768 : value * 32767);
        }
    }
}
