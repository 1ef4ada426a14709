/*
 * Describes one achievement through its key, group, description, condition delegate and achieved
 * flag. TryAchieving succeeds only while the achievement is not yet achieved and its condition
 * returns true. On success it sets the flag and raises OnAchieved, so the event fires once per
 * instance. Progress text and ratio come from optional delegates, which fall back to "" and 0. The
 * registration methods return the same instance so calls can be chained.
 */
using HyperCasual.Storages;
using System;
using UnityEngine;

namespace HyperCasual.User.AchievementSystem
{
    [Serializable]
    public class Achievement
    {
		[SerializeField]
		protected bool isAchieved = default;
		public bool IsAchieved => isAchieved;

		public string RatioText	//진행도를 표시하는 텍스트
		{
			get
			{
				if (makeRatioText != null)
					return makeRatioText.Invoke();

				return "";
			}
		}

		public float Ratio	//진행도 0~1 사이
		{
			get
			{
				if (makeRatio != null)
					return makeRatio.Invoke();

				return 0f;
			}
		}

		protected Func<string> makeRatioText;
        protected Func<float> makeRatio;

		public string Key = default;
        public string Description = default;
        public string GroupName { get; private set; }
        /// <summary>
        /// Without a registered condition, the achievement can be achieved on the first try.
        /// </summary>
        protected Func<bool> AchievingCondition = () => true;
        /// <summary>
        /// The attribute targets the event's backing field, so the subscribed listeners are not
        /// serialized with the achievement.
        /// </summary>
        [field: NonSerialized]
        public event Action<Achievement> OnAchieved = default;

		/// <summary>
		/// Virtual so that subclasses can add further gates on top of these two checks.
		/// </summary>
		protected virtual bool canUnlockFirst => !isAchieved && AchievingCondition();   //달성할 수 있는 상태인지

		public Achievement(string key, string group, string description, Func<bool> achievingCondition)
        {
            SetConstData(key, group, description, achievingCondition);
        }

        // return the instance of it.
        public Achievement AddListenerOnAchieved(Action<Achievement> action)
        {
            OnAchieved += action;

            return this;
        }

        public Achievement RegisterRatioTextFunc(Func<string> func)
        {
            this.makeRatioText = func;

            return this;
        }

        public Achievement RegisterRatioFunc(Func<float> func)
        {
            this.makeRatio = func;

            return this;
        }

        public bool TryAchieving()
        {
            if (canUnlockFirst)
            {
                Achieve();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used both by the constructor and by the manager to overwrite a loaded instance with the
        /// definition from code. It leaves isAchieved untouched.
        /// </summary>
        public void SetConstData(string key, string group, string description, Func<bool> achievingCondition)
        {
            Key = key;
            Description = description;
            AchievingCondition = achievingCondition;
            GroupName = group;
        }

        protected void Achieve()
        {
            // The flag is set before listeners run, so a listener that saves the achievement
            // stores it as achieved.
            isAchieved = true;
            OnAchieved?.Invoke(this);
        }
    }
}
