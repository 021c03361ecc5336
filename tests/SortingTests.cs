/*
 * Plays two later scenes end to end on the host loop, building each controller with the statically
 * imported Make and BusyDayTests helpers. The sorting test answers the story's prompts, drags
 * eight parts onto their slots and waits for the present popup. The preview test waits until
 * SceneMap is loaded, then checks the slide position, the sounds and the module entry.
 */
using GalneTor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BusyDayTests;
using static Make;

public class SortingTests : GameTest
{
	[Fact]
	public void Sorting_eight_parts_hovered_into_their_slots_then_the_second_story_ends_the_level()
	{
		var canvas = Make.Canvas();
		Opened("SceneLevel6");
		var story = Make.Build<SortingStoryController>("Story", canvas, c => {
			c.talkPlayer = Talker(c.transform); c.talkFarkle = Talker(c.transform);
			Answers(c);
		});
		var view = Make.Build<SortingViewController>("View", canvas);
		// The first four slots are "slot" spots and the last four are "bag_" spots, so part i
		// belongs to slots[i].
		var slots = new System.Collections.Generic.List<Collider2D>(Spots("slot", 4, 2));
		slots.AddRange(Spots("bag_", 4, -2));
		var parts = new CollisionTriggerTool[8];
		for (int i = 0; i < 8; i++) {
			// Slot images start hidden so the test can tell which slots the sorting lit.
			slots[i].gameObject.AddComponent<Image>().enabled = false;
			parts[i] = Part(view.viewPanel.transform, "part" + i, view.OnPartHover, slots[i]);
		}
		var ui = Make.Build<SortingUIController>("UI", canvas, u => Set(u, "itemHandTip", Make.Add<Image>("hand", u.transform).rectTransform));
		Make.Build<SortingManager>("Manager", null, m => { m.storyController = story; m.viewController = view; m.uiController = ui; });

		StepUntil(() => story.kitHandTips.gameObject.activeSelf, 60);   // Farkle's question
		Tap(story.kitQA);
		StepUntil(() => view.viewPanel.activeSelf, 60);
		Host.Step(2f);
		for (int i = 0; i < 8; i++) Drag(parts[i], 1, slots[i]);
		Host.Step(3f);
		Assert.All(slots, c => Assert.True(c.GetComponent<Image>().enabled));
		Assert.All(parts, p => Assert.Equal(p.transform.parent, slots[System.Array.IndexOf(parts, p)].transform));

		for (int q = 0; q < 2; q++) {
			StepUntil(() => story.kitHandTips.gameObject.activeSelf, 120);
			Tap(story.kitQB);
		}
		StepUntil(() => Object.FindObjectOfType<PresentPopupController>() != null, 120);
		Assert.Equal(BaseStoryView.EStoryStep.MAX, story.nextStep);
		// Finishing this level raises the unlocked map level to 7.
		Assert.Equal(7, UnlockManager.instance.GetUnlockMapLevel());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void Next_app_preview_slides_its_three_pages_then_goes_back_to_the_map()
	{
		bool map = false;
		Host.RegisterScene("SceneMap", () => map = true);
		var view = Make.Build<NextAppViewController>("View");
		var manager = Make.Build<NextAppManager>("Manager", null, m => m.viewController = view);
		StepUntil(() => map, 40);
		Assert.Contains(("vampirestory1.0_noncore_nextapp", true), ModuleManager.Instance.entered);
		// Two slides of 7.68 each leave the layer panel on the last of the three pages.
		Assert.Equal(-7.68f * 2, view.layerPanel.localPosition.x, 3);
		Assert.Equal(new[] { "lv7/1", "lv7/2", "lv7/3" }, AudioManager.Instance.effects.ConvertAll(e => e.path).FindAll(p => p.StartsWith("lv7")));
		Assert.Empty(Host.Exceptions);
	}
}
