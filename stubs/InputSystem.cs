// Plain stand-in for Unity's Input System (UnityEngine.InputSystem), not the package itself: named
// maps and actions whose performed and canceled events the start program raises as the keyboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new();

        /// <summary>Stand-in only: the asset as the editor would hold it.</summary>
        public InputActionMap AddActionMap(string name)
        {
            _maps.Add(new InputActionMap { name = name });
            return _maps[^1];
        }

        public InputActionMap FindActionMap(string nameOrId) => _maps.FirstOrDefault(m => m.name == nameOrId);

        public InputAction FindAction(string actionNameOrId) =>
            _maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
    }

    public class InputActionMap
    {
        private readonly List<InputAction> _actions = new();
        public string name { get; internal set; }

        /// <summary>Stand-in only.</summary>
        public InputAction AddAction(string name)
        {
            _actions.Add(new InputAction { name = name });
            return _actions[^1];
        }

        public InputAction FindAction(string actionNameOrId) => _actions.FirstOrDefault(a => a.name == actionNameOrId);
    }

    public class InputAction
    {
        public string name { get; internal set; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>Stand-in only: the control reaches a value.</summary>
        public void Perform(object value) => Raise(performed, value);

        /// <summary>Stand-in only: the control goes back to rest; its value reads as zero.</summary>
        public void Cancel() => Raise(canceled, null);

        /// <summary>Each listener on its own, as the Input System does: one that throws is logged.</summary>
        private static void Raise(Action<CallbackContext> callbacks, object value)
        {
            foreach (var callback in callbacks?.GetInvocationList().Cast<Action<CallbackContext>>() ?? [])
            {
                try { callback(new CallbackContext(value)); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public readonly struct CallbackContext
        {
            private readonly object _value;
            public CallbackContext(object value) => _value = value;
            public TValue ReadValue<TValue>() where TValue : struct => _value is TValue v ? v : default;
        }
    }
}
