/*
 * Keeps a decoration active only within _advancedDays of a set month and day. The date is checked
 * in the current, next and previous year so that windows crossing the new year work: 1 January
 * with 5 days stays shown on 29 December, which is 3 days before next year's date.
 */
using System;
using UnityEngine;

namespace Menu
{
	public class MenuDecoration : MonoBehaviour
	{
		[SerializeField]
		[Range(1f, 12f)]
		public int _month = 1;

		[SerializeField]
		[Range(1f, 31f)]
		public int _day = 1;

		public int _advancedDays = 5;

		private void Start()
		{
			if (Math.Abs((DateTime.Now - new DateTime(DateTime.Now.Year, _month, _day)).TotalDays) > (double)_advancedDays)
			{
				if (Math.Abs((DateTime.Now - new DateTime(DateTime.Now.Year + 1, _month, _day)).TotalDays) > (double)_advancedDays)
				{
					if (Math.Abs((DateTime.Now - new DateTime(DateTime.Now.Year - 1, _month, _day)).TotalDays) > (double)_advancedDays)
					{
						base.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
