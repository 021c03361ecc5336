/*
 * Handles the interactive view of the makeup level. Each dragged or hovered tool changes the model
 * and then reports a named tool as done through uiController.SetToolDone. Hair advances through
 * the hairs states as hover calls accumulate, with a progress bar. The dress and shoe swap in
 * clone sprites with a tween. Necklaces toggle one after another, and the lipstick layer is taken
 * from GameData and reparented under the makeup layer. The panel and the model layer start hidden
 * and are shown only between OnEnter and OnExit.
 */
using UnityEngine;
using System.Collections;
using GalneTor;
using DG.Tweening;
using UnityEngine.UI;

public class MakeupViewController : BaseView {

	MakeupManager Manager;
	MakeupUIController uiController;

	[Space]
	public GameObject viewPanel;
	[Header("头发部分")]
	public Transform[] hairs;
	/// <summary>
	/// Counts hover calls toward the next hair state and resets to 0 each time it reaches 75.
	/// </summary>
	private int m_hoverHairTick;
	/// <summary>
	/// Index of the hair state currently shown; it starts at 0.
	/// </summary>
	private int m_hairShowIndex;

	[Space]
	public ProgressBar proBar;

	[Space]
	public GameObject layerModel;
	public Transform layerMakeup;
	public BenchTool 	toolLipstick;
	private GameObject 	layerLipstick;

	[Space]
	public SpriteRenderer dressDefault;
	public SpriteRenderer dressClone;
	public SpriteRenderer dressMakeup;

	public SpriteRenderer shoeDefault;
	public SpriteRenderer shoeClone;

	[Space]
	public GameObject[] itemNecklaces;

	void Start(){
		// 需会在视图交换过程中，隐藏视图场景和模型层
		viewPanel.SetActive(false);
		layerModel.SetActive(false);

		Manager = MakeupManager.Instance;
		uiController = Manager.uiController;
	}

	public void OnEnter(){
		viewPanel.SetActive(true);
		layerModel.SetActive(true);

		// 开启模型层，并设置初始的状态
		ActionKit action = layerModel.GetComponent<ActionKit>();
		// MoveIn is called only when the model layer has an ActionKit.
		if(null != action){
			action.MoveIn();
		}
	}

	public void OnExit(){
		viewPanel.SetActive(false);
		layerModel.SetActive(false);
	}

	protected override void OnSidebarToolBack(UGUIDrag drager){
		// 嘴巴，需要加载一个新的view去处理
		if(drager.name == "Lipstick"){
			BasePopUp.Show<LisptickPopupController>("MakeupMouthPopup", drager.dragTarget);
		}
		// 其他部件
		else{
			SidebarData sidebar = drager.gameObject .GetComponent<SidebarData>();

			// 切换到表面
			uiController.SwitchToSidebar();

			// 重新加载表面的数据
			uiController.ReloadSidebar(sidebar);
		}
	}
	
	public void ShowProgress(bool visible){
        bool _show = proBar.gameObject.activeSelf;
        // The active state is changed only when it differs from the requested one.
        if (_show != visible)
        {
            proBar.gameObject.SetActive(visible);
        }
	}

	public void OnHoverHair(CollisionTriggerTool tool){
        int hairs_count = hairs.Length;
        // The bar is shown only while later hair states remain.
        if (m_hairShowIndex < hairs_count - 1)
        {
            ShowProgress(true);
        }
		
		if(m_hoverHairTick > 75)return;
		m_hoverHairTick ++;
		// Every 75 hover calls advance one state. With four hairs, 75 calls give index 1 and
		// progress 1/3, and 225 calls reach index 3 with progress 1.
		if(m_hoverHairTick == 75){
			// 下一个状态
			m_hairShowIndex ++;
			m_hoverHairTick = 0;

			// Once the index passes the last state, further increments change nothing visible.
			// hairs[index-1] is valid here because the index is at least 1.
			if(m_hairShowIndex <= hairs_count-1){
				Vector3 pos = hairs[0].position;
				pos.y += 2f;
				GamePageManager.PlayParticle(EGameParticle.TOGETHER, pos);

				// 进度条
				proBar.progress = (float)m_hairShowIndex / (float)(hairs_count-1);

				// 隐藏上一个状态
				hairs[m_hairShowIndex-1].gameObject.SetActive(false);
				// 显示当前状态
				hairs[m_hairShowIndex].gameObject.SetActive(true);

				// 已到达最后状态
				if(m_hairShowIndex == hairs_count-1){

					// Removing the handler before adding it keeps it attached only once.
					tool.drager.OnTweenOverAction -= OnToolHairBack;
					tool.drager.OnTweenOverAction += OnToolHairBack;

					// 这里不放音效，音效放在拖拽结束之时
					tool.startDragVoicePath = null;

					// The particle plays 0.18 s later, and only if the bar is still visible then.
					Sequence sequence = DOTween.Sequence();
					sequence.SetDelay(0.18f);
					sequence.OnComplete (()=>{
						if(proBar.gameObject.activeSelf){
							GamePageManager.PlayParticle(EGameParticle.TOGETHER, proBar.bar.position);
						}
					});
					sequence.Play();
				}
			}
		}
	}

	void OnToolHairBack(UGUIDrag drager){
	    ShowProgress(false);
        
		AudioManager.Instance.PlaySoundEffect("lv1/6");

		// The handler detaches itself, so it runs once per attachment.
		drager.OnTweenOverAction -= OnToolHairBack;
		uiController.SetToolDone("ToolHair");
    }
    
	public void OnDressToolStart(GameObject tool){
		Vector3 toPos = dressDefault.transform.position;
		// Raises the hand-tip target one unit above the dress.
		toPos.y ++;
		
		uiController.ShowHandTip(tool.transform.position, toPos, 0.5f);
	}

	public void OnShoeToolStart(GameObject tool){
		uiController.ShowHandTip(tool.transform.position, shoeDefault.transform.position, 0.5f);
	}

	public void OnHoverDress(CollisionTriggerTool tool){
		uiController.HideHandTip();

		// 当前工具，已被应用
		tool.enabled = false;
		tool.SetDragEnable(false);
		// 移动到初始位置
		tool.drager.BackPosition();	


		AudioManager.Instance.PlaySoundEffect("UI/button");
		// 隐藏原来的裙子，显示被使用后的裙子
		dressMakeup.gameObject.SetActive(false);
		dressDefault.gameObject.SetActive(false);
		dressClone.gameObject.SetActive(true);		
		
		// 操作裙子之间的切换
		Sequence sequence = DOTween.Sequence();
		// The clone scales to 1 and moves to a local z of -1 over 0.5 s. The particle and the 1 s
		// finish step follow that tween.
		sequence.Append(dressClone.transform.DOScale(1f, 0.5f));
		sequence.Join(dressClone.transform.DOLocalMove(new Vector3(0f, 0f, -1f), 0.5f));
		sequence.OnComplete (()=>{
			GamePageManager.PlayParticle(EGameParticle.TOGETHER, dressDefault.transform.position);
			StartCoroutine(OnDressToolFinish());
		});
		sequence.Play();
	}

	void OnDressToolBack(UGUIDrag drager){
		drager.OnTweenOverAction -= OnDressToolBack;
	}

	IEnumerator OnDressToolFinish(){
		AudioManager.Instance.PlaySoundEffect("lv1/7");
		yield return new WaitForSeconds(1f);
		uiController.SetToolDone("ToolDress");
	}

	public void OnHoverShoe(CollisionTriggerTool tool){
		Manager.uiController.HideHandTip();

		// 当前工具，已被应用
		tool.enabled = false;
		tool.SetDragEnable(false);
		// 移动到初始位置
		tool.drager.BackPosition();	

		AudioManager.Instance.PlaySoundEffect("UI/button");
		// 隐藏原来的鞋子，显示被使用后的鞋子
		shoeDefault.gameObject.SetActive(false);
		shoeClone.gameObject.SetActive(true);		

		// 操作鞋子之间的切换
		Sequence sequence = DOTween.Sequence();
		sequence.Append(shoeClone.transform.DOScale(1f, 0.5f));
		sequence.Join(shoeClone.transform.DOLocalMove(new Vector3(0f, 0f, -1f), 0.5f));
		sequence.OnComplete (()=>{
			GamePageManager.PlayParticle(EGameParticle.TOGETHER, shoeDefault.transform.position);
			StartCoroutine(OnShoeToolFinish());
		});
		sequence.Play();
	}

	void OnShoeToolBack(UGUIDrag drager){
		drager.OnTweenOverAction -= OnShoeToolBack;
	}

	IEnumerator OnShoeToolFinish(){	
		yield return new WaitForSeconds(1f);
		uiController.SetToolDone("ToolShoe");
	}

	public void OnHoverNecklace(CollisionTriggerTool tool){
		uiController.HideHandTip();

		// 当前工具，已被应用
		tool.enabled = false;
		tool.SetDragEnable(false);
		// 移动到初始位置
		tool.drager.BackPosition();	

		// 首饰的执行
		OnClickNecklace();
	}

	/// <summary>
	/// Each call toggles every necklace again, so a repeated call hides the ones that were shown.
	/// </summary>
	public void OnClickNecklace(){
		StartCoroutine(OnNecklaceDone());
	}

	IEnumerator OnNecklaceDone(){
		BlockLayer.Show("BlockLayer2");
		// Each item that is turned on gets a particle and a 0.8 s pause, so three hidden items
		// take 2.4 s. Items that are turned off do not wait.
		foreach(GameObject item in itemNecklaces){
			bool visible = item.activeSelf;
			item.SetActive(!visible);
			if(!visible){
				GamePageManager.PlayParticle(EGameParticle.TOGETHER, item.transform.position);
				yield return new WaitForSeconds(0.8f);
			}
		}
		BlockLayer.Remove();

		// The sound and the done mark happen only the first time.
		if(!uiController.IsToolDone("ToolNecklace")){
			AudioManager.Instance.PlaySoundEffect("lv1/8");
			yield return new WaitForSeconds(0.5f);
			uiController.SetToolDone("ToolNecklace");
		}
	}

	public void OnUpdateLipstick(){	
		StartCoroutine(UpdateLipstick());
	}

	IEnumerator UpdateLipstick(){
		// Waits until the end of the frame before marking the tool and replacing the layer.
		yield return new WaitForEndOfFrame();

		// 设置被应用过了
		uiController.SetToolDone(toolLipstick);

		// 有唇膏则先删除旧的
		if(null != layerLipstick){
			GameObject.DestroyImmediate(layerLipstick.gameObject);
		}

		layerLipstick = GameData.Instance.GetObject(ModelInfo.CLONE_LAYER_LIPSTICK);
		// The layer is reparented with a fixed local position and scale. If GameData returns
		// nothing, no layer is kept.
		if(null != layerLipstick){
			GameData.Instance.RemoveObject(ModelInfo.CLONE_LAYER_LIPSTICK, false);
			Transform trans = layerLipstick.transform;
			trans.SetParent(layerMakeup);
			trans.localPosition = new Vector3(4.577f, 5.087f, 0);
			trans.localScale = new Vector3(0.25f, 0.25f, 1);

			// 播放粒子效果
			GamePageManager.PlayParticle(EGameParticle.TOGETHER, trans.position);
		}
	}

	public void OnClickToolBag(GameObject tool){
        BasePopUp.Show<PuzzleBagPopupController>("PuzzleBagPopup", tool.transform);
	}

	public void OnFinishToolBag(){
		// Marks the bag tool done only the first time.
		if(!uiController.IsToolDone("ToolBag")){
		    uiController.SetToolDone("ToolBag");
		}
	}
}
