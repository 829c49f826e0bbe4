// Stand-in for UniLua's LuaAPI and ILuaState: a Lua state with the members UniLuaTest calls, run by a
// MoonSharp Script and a small value stack with Lua's index rules (positive from the bottom, negative
// from the top).
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace UniLua
{
    public interface ILuaState
    {
        void PushInteger(int n);
        void SetGlobal(string name);
        void GetGlobal(string name);
        int ToInteger(int index);
        ThreadStatus L_DoString(string code);
    }

    public static class LuaAPI
    {
        public static ILuaState NewState()
        {
            return new LuaState();
        }
    }

    internal class LuaState : ILuaState
    {
        private readonly Script _script = new Script();
        private readonly List<DynValue> _stack = new List<DynValue>();

        public void PushInteger(int n)
        {
            _stack.Add(DynValue.NewNumber(n));
        }

        // Pops the top value into the global; an empty stack sets nil, as Lua would read a missing slot.
        public void SetGlobal(string name)
        {
            _script.Globals.Set(name, Value(-1));
            if (_stack.Count > 0)
            {
                _stack.RemoveAt(_stack.Count - 1);
            }
        }

        public void GetGlobal(string name)
        {
            _stack.Add(_script.Globals.Get(name));
        }

        // A number, or a string that converts to one, truncated; anything else gives 0.
        public int ToInteger(int index)
        {
            double? number = Value(index).CastToNumber();
            return number.HasValue ? (int)number.Value : 0;
        }

        // Runs the chunk and pushes its results, or on failure the error message.
        public ThreadStatus L_DoString(string code)
        {
            try
            {
                DynValue result = _script.DoString(code);
                if (result.Type == DataType.Tuple)
                {
                    _stack.AddRange(result.Tuple);
                }
                else if (result.Type != DataType.Void)
                {
                    _stack.Add(result);
                }
                return ThreadStatus.LUA_OK;
            }
            catch (SyntaxErrorException e)
            {
                _stack.Add(DynValue.NewString(e.DecoratedMessage ?? e.Message));
                return ThreadStatus.LUA_ERRSYNTAX;
            }
            catch (InterpreterException e)
            {
                _stack.Add(DynValue.NewString(e.DecoratedMessage ?? e.Message));
                return ThreadStatus.LUA_ERRRUN;
            }
        }

        private DynValue Value(int index)
        {
            int slot = index > 0 ? index - 1 : _stack.Count + index;
            return slot >= 0 && slot < _stack.Count ? _stack[slot] : DynValue.Nil;
        }
    }
}
