/*
 * Builds a fixed, ordered catalogue of achievement records the first time the shared instance is
 * read, and keeps it in a public list for screens to walk. Each record gets its list position as
 * its index, plus one goal: coins, score or flying power. Callers reach the list through Instance,
 * which runs the one-time fill before handing it out.
 */
using UnityEngine;
using System.Collections;

public class Achievements {

	/// <summary>
	/// Keeps Initialize to a single fill. Without it, every Instance read would append the fourteen
	/// entries again.
	/// </summary>
	bool m_bInitialized = false;

	/// <summary>
	/// Untyped list of Achievement objects in insertion order, so readers must cast. An entry's
	/// position equals its m_index because both come from the same counter.
	/// </summary>
	public ArrayList m_list = new ArrayList();

	private static Achievements instance = new Achievements();

	/// <summary>
	/// Each read calls Initialize, which returns at once after the first call, so callers never see
	/// an empty catalogue.
	/// </summary>
	public static Achievements Instance
	{
		get {
			instance.Initialize();
			return instance;
		}
	}

	private void Initialize()
	{
		if( m_bInitialized )
			return;

		m_bInitialized = true;

		// count is copied into m_index and then incremented, so the first entry gets 0 and the
		// last of the fourteen gets 13.
		int count = 0;

		// The single variable is reassigned to a new object before each entry is filled, so each
		// list slot holds its own record.
		Achievement achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Novice with Coins";
		achi.m_subTitle = "Collect 50 Coins";
		achi.m_coinsRequired = 50;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Novice with Score";
		achi.m_subTitle = "Reach 100,000 Score";
		achi.m_scoreRequired = 100000;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Baby Runner";
		achi.m_subTitle = "Don't Miss any coins till 30 Coins";
		achi.m_coinsRequired = 30;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Adult Runner";
		achi.m_subTitle = "Don't Miss any coins till 100 Coins";
		achi.m_coinsRequired = 100;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Beginner for Scoring";
		achi.m_subTitle = "Reach 200,000 score";
		achi.m_scoreRequired = 200000;

		m_list.Add( achi );



		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Beginner for Coins";
		achi.m_subTitle = "Collect 200 Coins";
		achi.m_coinsRequired = 200;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Baby Dragon";
		achi.m_subTitle = "Collect 2 Flying power";
		achi.m_flyingPowerRequired = 2;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Adult Dragon";
		achi.m_subTitle = "Collect 5 Flying power";
		achi.m_flyingPowerRequired = 5;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Soldier";
		achi.m_subTitle = "Reach 1,000,000 score";
		achi.m_scoreRequired = 1000000;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Warrior";
		achi.m_subTitle = "Collect 1000 coins";
		achi.m_coinsRequired = 1000;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Knight";
		achi.m_subTitle = "Reach 5,000,000 score";
		achi.m_scoreRequired = 5000000;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Super Human";
		achi.m_subTitle = "Reach 10,000,000 score";
		achi.m_scoreRequired = 10000000;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Marathoner";
		achi.m_subTitle = "Reach 50,000,000 score";
		achi.m_scoreRequired = 50000000;

		m_list.Add( achi );


		achi = new Achievement();
		achi.m_index = count; count++;
		achi.m_title = "Super Marathoner";
		achi.m_subTitle = "Reach 100,000,000 score";
		achi.m_scoreRequired = 100000000;

		m_list.Add( achi );
	}

}
