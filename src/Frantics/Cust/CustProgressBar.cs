/*
 * Progress bar whose only behaviour is hiding its back button on Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Cust
{
	public class CustProgressBar : MonoBehaviour
	{
		[SerializeField]
		private Button m_BackButton;
		
		private void Start()
		{
			this.m_BackButton.gameObject.SetActive(false);
		}
	}
}
