/*
 * A subtype with no fields of its own that marks an Item asset as an investment.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Items {
	[CreateAssetMenu(menuName = "Indiana/Investment Item")]
    public class InvestmentItem : Item {
	    
    }
}
