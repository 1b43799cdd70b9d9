/*
 * Groups aircraft id strings into five tiers. Each getter builds a fresh list on every call, so a
 * caller may change the result without affecting later calls. Tiers share ids: jet1 is in tiers
 * three, four and five, and chopper2 is in tiers three and four.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndlessAircrafts{

    public List<string> availableAircrafts;

    public static List<string> tierOneAircrafts
	{
        get
		{
			List<string> planes = new List<string>();
            planes.Add("plane1");
			planes.Add("chopper1");
			return planes;
		}
	}
	
    public static List<string> tierTwoAircrafts
	{
        get
		{		
			List<string> planes = new List<string>();
            planes.Add("plane2");
            planes.Add("jet2");
			return planes;
		}
	}

    public static List<string> tierThreeAircrafts
	{
		get
		{
			List<string> planes = new List<string>();
            planes.Add("jet1");
            planes.Add("chopper2");
			return planes;
		}
	}
	

    public static List<string> tierFourAircrafts
	{
        get
		{
			List<string> planes = new List<string>();
            planes.Add("bomber3");
            planes.Add("chopper2");
            planes.Add("jet1");
			return planes;
		}
	}

    public static List<string> tierFiveAircrafts
	{
        get
		{
			List<string> planes = new List<string>();
            planes.Add("jet1");
            planes.Add("bomber3");
			return planes;
		}
	}
	

}
