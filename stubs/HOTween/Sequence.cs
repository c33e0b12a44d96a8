// Stand-in for HOTween: Sequence, which plays appended tweens and callbacks one after another.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        internal sealed class Item
        {
            internal float start;
            internal ABSTweenComponent member;
            internal TweenDelegate.TweenCallback callback;
        }

        internal readonly List<Item> items = new List<Item>();
        // True while callbacks sitting exactly at the current time have not fired on the way forward.
        private bool _fresh = true;

        // Created paused: a sequence plays once Play (or GoToAndPlay) is called.
        public Sequence()
        {
            paused = true;
            HOTween.Add(this);
        }

        // Adds a tween after everything appended so far; the tween is then driven by this sequence only.
        public float Append(IHOTweenComponent p_twMember)
        {
            var member = p_twMember as ABSTweenComponent;
            if (member != null && member != this && !killed)
            {
                HOTween.Remove(member);
                member.parent = this;
                items.Add(new Item { start = duration, member = member });
                duration += member.FullDuration;
            }
            return duration;
        }

        // Adds a callback at the current end of the sequence.
        public float AppendCallback(TweenDelegate.TweenCallback p_callback)
        {
            if (p_callback != null && !killed)
            {
                items.Add(new Item { start = duration, callback = p_callback });
            }
            return duration;
        }

        internal override bool Empty { get { return items.Count == 0; } }

        internal override void Advance(float dt)
        {
            float now = reversed ? Math.Max(time - dt, 0f) : Math.Min(time + dt, duration);
            MoveTo(now, true);
        }

        internal override void Jump(float t)
        {
            MoveTo(t, false);
        }

        internal override void DriveTo(float local)
        {
            if (!killed && (!started || local != time))
            {
                MoveTo(Clamp(local), true);
            }
        }

        internal override void OnKill()
        {
            foreach (Item item in items.ToArray())
            {
                if (item.member != null)
                {
                    item.member.Kill();
                }
            }
            items.Clear();
        }

        // Brings every member to the sequence time now. Callbacks fire when passed going forward; a jump that
        // does not move forward fires none.
        private void MoveTo(float now, bool step)
        {
            float prev = time;
            bool forward = now > prev || (step && now == prev && !reversed);
            started = true;
            time = now;
            if (forward)
            {
                bool inclusive = _fresh;
                _fresh = false;
                foreach (Item item in items.ToArray())
                {
                    if (killed)
                    {
                        return;
                    }
                    if (item.callback != null)
                    {
                        if ((item.start > prev && item.start <= now) || (inclusive && item.start == prev))
                        {
                            item.callback();
                        }
                    }
                    else if (item.member.started || now >= item.start)
                    {
                        item.member.DriveTo(Math.Min(Math.Max(now - item.start, 0f), item.member.FullDuration));
                    }
                }
            }
            else
            {
                if (now < prev)
                {
                    _fresh = true;
                }
                Item[] all = items.ToArray();
                for (int i = all.Length - 1; i >= 0 && !killed; i--)
                {
                    Item item = all[i];
                    if (item.member != null && (item.member.started || now >= item.start))
                    {
                        item.member.DriveTo(Math.Min(Math.Max(now - item.start, 0f), item.member.FullDuration));
                    }
                }
            }
            if (!killed)
            {
                CheckComplete(null);
            }
        }
    }
}
