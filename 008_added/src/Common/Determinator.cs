/*
 * Combines named boolean checks into one state. Each Tick evaluates the checks under All or Any;
 * only when the result differs from the stored state does it update the state and raise changed
 * with the old and new values. Adding a check under an existing key replaces that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common
{
    /// <summary>
    /// 判定器：把若干命名的条件按逻辑（全部成立 / 任一成立）合成一个状态，每次 Tick 重新判定，状态变化时触发 changed(原状态, 新状态)
    /// </summary>
    public class Determinator
    {
        public enum Logic { All, Any }

        readonly Logic logic;
        readonly Dictionary<string, Func<bool>> determines = new Dictionary<string, Func<bool>>();
        bool state;

        public event Action<bool, bool> changed;

        public Determinator(Logic logic, bool initial)
        {
            this.logic = logic;
            state = initial;
        }

        public void AddDetermine(string key, Func<bool> determine)
        {
            determines[key] = determine;
        }

        public void Tick()
        {
            // With no checks, All gives true and Any gives false; evaluation stops at the first
            // check that decides the result.
            bool now = logic == Logic.All ? determines.Values.All(d => d()) : determines.Values.Any(d => d());
            if (now == state)
                return;
            bool from = state;
            state = now;
            changed?.Invoke(from, now);
        }
    }
}
