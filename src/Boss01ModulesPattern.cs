using System.Collections.Generic;
using UnityEngine;

// Token: 0x02000306 RID: 774
public class Boss01ModulesPattern : MonoBehaviour
{
	// Token: 0x0600189B RID: 6299 RVA: 0x000B571B File Offset: 0x000B391B
	public int Initialize(Boss01 parentBoss)
	{
		this.boss = parentBoss;
		// The returned module count lets the manager total how many modules exist across all
		// patterns.
		this.modulesCount = this.modules.Length;
		this.startPositions = new Vector3[this.modules.Length];
		this.myLineRenderer = base.GetComponent<MyLineRenderer>();
		for (int i = 0; i < this.modulesCount; i++)
		{
			// Modules stay inactive until their Mob.Enable call in Enable.
			this.modules[i].gameObject.SetActive(false);
			this.modules[i].Initialize();
			// Saved so Enable can put every module back where it started.
			this.startPositions[i] = this.modules[i].trsf.localPosition;
		}
		return this.modules.Length;
	}

	// Token: 0x0600189C RID: 6300 RVA: 0x000B575C File Offset: 0x000B395C
	public void Enable()
	{
		for (int i = 0; i < this.modulesCount; i++)
		{
			this.modules[i].trsf.localPosition = this.startPositions[i];
			this.modules[i].Enable();
		}
		// currentModules is rebuilt from the full array, so a pattern is fully restored on each
		// Enable.
		this.currentModules.Clear();
		this.myLineRenderer.Clear(true);
		for (int j = 0; j < this.modulesCount; j++)
		{
			this.currentModules.Add(this.modules[j]);
		}
		this.currentModulesCount = this.currentModules.Count;
		// Line points are built on the next DoUpdate, after switchStat has been read from the
		// first module.
		this.firstUpdate = true;
	}

	// Token: 0x0600189D RID: 6301 RVA: 0x000B57F3 File Offset: 0x000B39F3
	public void Clear()
	{
		this.currentModules.Clear();
		this.myLineRenderer.Clear(true);
	}

	// Token: 0x0600189E RID: 6302 RVA: 0x000B5808 File Offset: 0x000B3A08
	public void DoUpdate()
	{
		// The whole pattern follows the switch state of the first module in the array.
		this.switchStat = this.modules[0].switchStat;
		if (this.firstUpdate)
		{
			this.UpdateLineRendererPoints();
			this.firstUpdate = false;
		}
		// Iterating backwards keeps indices valid while removing deactivated modules.
		for (int i = this.currentModulesCount - 1; i >= 0; i--)
		{
			if (!this.currentModules[i].isActivated)
			{
				this.currentModules.RemoveAt(i);
				this.currentModulesCount = this.currentModules.Count;
				// Each lost module drains one moduleLife from the boss gauge.
				this.boss.UpdateBossLifeGauge(this.boss.moduleLife);
				this.UpdateLineRendererPoints();
			}
		}
		this.myLineRenderer.RedrawLine(true, false);
	}

	// Token: 0x0600189F RID: 6303 RVA: 0x000B58AC File Offset: 0x000B3AAC
	private void UpdateLineRendererPoints()
	{
		this.myLineRenderer.points.Clear();
		// With switchStat the chain starts at the boss and closes back on it; otherwise it loops
		// back to the first module.
		if (this.switchStat)
		{
			this.myLineRenderer.points.Add(this.boss.trsf);
		}
		for (int i = 0; i < this.currentModulesCount; i++)
		{
			this.myLineRenderer.points.Add(this.currentModules[i].trsf);
		}
		// A single remaining module gets no closing point.
		if (this.currentModulesCount > 1)
		{
			if (this.switchStat)
			{
				this.myLineRenderer.points.Add(this.boss.trsf);
			}
			else
			{
				this.myLineRenderer.points.Add(this.currentModules[0].trsf);
			}
		}
	}

	// Token: 0x040025F5 RID: 9717
	[SerializeField]
	private Mob[] modules;

	// Token: 0x040025F6 RID: 9718
	private Vector3[] startPositions;

	// Token: 0x040025F7 RID: 9719
	private bool switchStat;

	// Token: 0x040025F8 RID: 9720
	private int modulesCount;

	// Token: 0x040025F9 RID: 9721
	private MyLineRenderer myLineRenderer;

	// Token: 0x040025FA RID: 9722
	private Boss01 boss;

	// Token: 0x040025FB RID: 9723
	private bool firstUpdate;

	// Token: 0x040025FC RID: 9724
	[HideInInspector]
	public int currentModulesCount;

	// Token: 0x040025FD RID: 9725
	private List<Mob> currentModules = new List<Mob>();
}
