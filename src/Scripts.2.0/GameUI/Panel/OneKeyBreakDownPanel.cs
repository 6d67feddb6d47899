/*
 * Lists the breakable items from one storage area as a grid of selectable cells and sends the
 * selected ones to EquipBreakDowner after a confirmation dialog. Init picks the area and calls
 * Refresh, which runs collect, filter, build grid, lay out, then fill. While the panel is enabled,
 * message 16134 triggers ItemChange, which destroys the whole grid and rebuilds it. That rebuild
 * drops any selection. A parameter above 3 switches to a guided mode: a chain of Guide methods
 * moves the player through selecting, breaking down, confirming and closing. On destroy, a normal
 * close reopens the menu on the matching area.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;


public class OneKeyBreakDownPanel : CustomBehavior 
{
    public  OneKeyBreakDownItem    itemPrefab ;                      // 物品预制体
    public  Transform              itemTransform ;                   // 物品挂载点
    public  UIToggle               allToggle ;                       // 全选Toggle
    public  Transform              breakDownBtnTran ;                // 分解按钮的Transform
    public  UIScrollBar            slider;                           // 滑动条    
    /// <summary>
    /// Valid values are 0 to 3, matching the cases in GetInterItemList, GetAllCount and Close.
    /// </summary>
    private int bigPosition;                                         // 大位置，如背包还是仓库
    private List<OneKeyBreakDownItem> itemList ;                     // 物品列表
    
    // guide
    private int guideItemTypeID ;                                    // 要引导到指定Type的物品上
    private OneKeyBreakDownItem targetItem ;                         // 目标Item
    
    /// <summary>
    /// Also stops OnDestroy from reopening the menu, since Guide5 closes it itself.
    /// </summary>
    private bool isInGuide ;                                       // 是否是引导进入的
    /// <summary>
    ///  BigPosition在窗口打开的时候，会传进来
    ///  在任务系统打开时，会传如任务目标物品的TypeID，此时会处于引导模式下
    /// </summary>
    public override void Init(object param)
    {
        // A value above 3 is read as an item type ID rather than an area, and the guide then
        // always works on the bag (area 0).
        bigPosition = (int)param ;
        if( bigPosition > 3)
        {
            bigPosition = 0 ;
            isInGuide = true ;
            guideItemTypeID = (int)param ;
            Refresh( bigPosition ) ;
            ShowGuide() ;
        }
        else
        {
            Refresh( bigPosition ) ;
        }
    }
    #region GUIDE
    /// <summary>
    /// Finds the first cell whose item type matches guideItemTypeID.
    /// </summary>
    private void ShowGuide()
    {
        bool isLast = false ;
        // 根据Guide的 ItemTypeID 参数显示引导提示
        for( int i = 0 ; i < itemList.Count ; i ++ )
        {
            OneKeyBreakDownItem it = itemList[i] ;
            InterItem item = it.GetInterItem() ;
            if( null == item )
                continue ;
            if( item.mTypeID == guideItemTypeID )
            {
                targetItem = it ;
                // The grid shows 10 cells per row, so an index of 40 or more lies beyond the first
                // four rows.
                isLast = (i >= 40 ? true : false ) ;
                break ;
            }
        }
        // 如果没有找到对应的物品， 则显示关闭引导
        if(targetItem == null )
        {
            GuideClose() ;
            return ;
        }
        // 后面的格子需要滑动滚动条
        if( isLast )
        {
            // Setting the bar to 1 scrolls to the end. Guide1 is delayed 0.2 s in both branches,
            // and it is called by its string name, so renaming it breaks the chain.
            slider.value = 1.0f ;
            Invoke( "Guide1", 0.2f );
        }
        else
        {
            Invoke( "Guide1", 0.2f );
        }
    }
    // 显示选择物品引导 
    private void Guide1()
    {
        // Each step hands this GameObject and the name of the next step to GuideTip. The chain
        // runs Guide1, Guide2, Guide3, Guide4, Guide5, and GuideClose jumps straight to the final
        // close step.
        GuideTip.Instance.ShowGuide(targetItem.GetGuideTran() , "kuang", 120, 120, 3, this.gameObject, "Guide2" , null , "选择物品" , 101, 3 , true ) ;
    }
    
    private void Guide2()
    {
        // Selects the target cell as if it had been clicked, before pointing the tip at the
        // break-down button.
        targetItem.OnItemClick();
        GuideTip.Instance.ShowGuide( breakDownBtnTran  , "kuang", 188, 103, 2, this.gameObject, "Guide3" , null , "点击分解" , 101, 3 , true ) ;
    }
    
    private void Guide3()
    {
        // Opens the confirmation through the normal button path, then points the tip at the
        // dialog's title label.
        OnBreakDownClick() ;
        Transform trans = ConfirmWindow.Instance.mEnterTitleLabel.transform ;
        GuideTip.Instance.ShowGuide( trans , "kuang", 188, 100, 2, this.gameObject, "Guide4" , null , "点击确定" , 101, 3 , true ) ;
    }
    
    private void Guide4()
    {
        // Confirms the dialog, which runs OnConfirmOk with true and performs the breakdown.
        ConfirmWindow.Instance.PressOK() ;
        GuideTip.Instance.ShowGuide( AfWindowMgr.Instance.GetCloseTransform() , "yuan", 90, 90, 2, this.gameObject, "Guide5" , null , "点击关闭" , 99, 0 , true ) ;
    }
    
    private void GuideClose()
    {
        GuideTip.Instance.ShowGuide( AfWindowMgr.Instance.GetCloseTransform() , "yuan", 90, 90, 2, this.gameObject, "Guide5" , null , "点击关闭" , 99, 0 , true ) ;
    }
    
    private void Guide5()
    {
        AFUIManager.GetInstance().Close( "afmenu" ) ;
        GuideTip.Instance.CloseGuide( true );
    }

    #endregion
    // 初始化，设置滑动条的size和初始值
    void Start()
    {
        slider.value        =  0.1f ;
        slider.barSize      =  0.16f;
        slider.Velvovan_IsChange = true;
    }
    
    #region 监听背包变化
    void OnEnable()
    {
       // The listener is removed in OnDisable, so a hidden panel does not rebuild its grid.
       MsgDispatch.AddListener( 16134 , ItemChange );
    }
    
    void OnDisable()
    {
       MsgDispatch.RemoveListener( 16134 , ItemChange );
    }
    
    void OnDestroy()
    {
        // 正常的关闭就是刷新背包，引导强制关闭则不会去刷新
        if( !isInGuide )
        {
            Close();
        }
            
    }
    
    private void ItemChange( object param )
    {
        // Expects a dictionary holding a "position" key.
        Dictionary<string,int> info = param as Dictionary<string,int> ;
        int position = info["position"] ;
        // 如果是购买的，就直接返回，因为购买的物品可能会被分解
        if( position == -24 )
            return ;
        // Old cells must be destroyed before Refresh builds new ones, or duplicate cells would
        // pile up under itemTransform.
        Clear();
        Refresh( bigPosition );
        
    }
    #endregion
    
    // 刷新数据
    void Refresh(int bigPosition)
    {
        // Resets select-all, since the rebuilt cells start unselected.
        allToggle.value     =  false ;
        List<InterItem> alist     =  GetInterItemList( bigPosition ) ;
        // 去掉不能分解的物品
        BreakDownFilter( alist );
        itemList            =  MakeGrid( alist.Count ) ;
        SortItem( itemList );
        SetData( alist , itemList );
    }
    
    // 获取格子中的物品列表
    private List<InterItem> GetInterItemList( int bigPosition )
    {
        CheckItemPosition checkItem = null ;
        switch( bigPosition )
        {
            case 0 : checkItem = new CheckItemPosition( IsInBag ) ;
                    break ;
            case 1 : checkItem = new CheckItemPosition( IsInStorage ) ;
                    break ;
            case 2 : checkItem = new CheckItemPosition( IsInBaoZang1 ) ;
                    break ;
            case 3 : checkItem = new CheckItemPosition( IsInBaoZang2 ) ;
                    break ;
            default : break ;
        }
        List<InterItem> alist = new List<InterItem>() ;
        // Reads the character's item table under a lock on that table.
        lock( Global.mInterClient.mMainCharacter.mItems )
        {
            foreach( KeyValuePair<object,object> kvpair in (Dictionary<object,object>)Global.mInterClient.mMainCharacter.mItems )
            {
                InterItem item = kvpair.Value as InterItem ;
                if( checkItem(item ) )
                    alist.Add( item ) ;
            }
        }
        return alist ;
    }
    
    // 获取能分解物品的列表
    private void BreakDownFilter( List<InterItem> itList )
    {
        // Iterates backwards so RemoveAt does not shift entries that have not been checked yet.
        for( int i = itList.Count - 1 ; i >= 0 ; i -- )
        {
            InterItem item = itList[ i ];
            if( !EquipBreakDowner.CheckCanBreakDown( item ) )
                itList.RemoveAt( i ) ;
        }
    }
    
    // 创建Item格子，每行10个，至少4行
    private List<OneKeyBreakDownItem> MakeGrid( int count )
    {
        // Rounds up to whole rows, with a minimum of 4. For example, 23 items → 3 rows → raised to
        // 4 → 40 cells; 57 items → 6 rows → 60 cells; 0 items → 40 cells.
        int divNum = 0;
        if( 0 < count%10 )
        {
            divNum = count/10 + 1;
        }
        else
        {
            divNum = count/10;
        }
        divNum = (divNum > 4) ? divNum : 4;
        int tottalCapacity = divNum*10;
        List<OneKeyBreakDownItem> itemList = new List<OneKeyBreakDownItem>() ;
        for( int i = 0 ; i < tottalCapacity ; i ++ )
        {
            OneKeyBreakDownItem item = Object.Instantiate( itemPrefab ) as OneKeyBreakDownItem ;
            item.transform.parent = itemTransform ;
            item.transform.localScale = Vector3.one ;
            itemList.Add( item ) ;
        }
        return itemList ;
    }
    
    // 设置物品的位置
    private void SortItem( List<OneKeyBreakDownItem> itemList )
    {
        int rows = 1 ;
        int cols = 1 ;
        for( int j = 0 ; j < itemList.Count ; j ++ )
        {
            OneKeyBreakDownItem item = itemList[j];             
            // cols runs 1–10 and rows starts at 1. The first cell sits at (-521, 165), the tenth
            // at (415, 165), and the eleventh wraps to (-521, 65).
            item.transform.localPosition = new Vector3( -625 + 104 * cols , 265 - 100 * rows , 0 ) ;
            if( cols >= 10 )
            {	
                cols = 1;
                rows ++ ;
            }
            else
            {
                cols ++ ;
            }
        }
    }
    
    // 为格子设置数据
    private void SetData( List<InterItem> itList , List<OneKeyBreakDownItem> itemList )
    {
        // The grid always has at least as many cells as items, so itemList[i] is in range.
        // Leftover cells are filled as empty.
        for( int i = 0 ; i < itList.Count ; i ++ )
        {
            InterItem item = itList[i];
            OneKeyBreakDownItem bItem = itemList[i] ;
            bItem.Init( item ) ;
        }
        for( int i = itList.Count ; i < itemList.Count ; i ++ )
        {
            OneKeyBreakDownItem bItem = itemList[i] ;
            bItem.InitEmpty() ;
        }
    }
    
    // 清除物品
    private void Clear()
    {
        foreach( OneKeyBreakDownItem item in itemList )
        {
            Object.Destroy( item.gameObject ) ;
        }
        itemList.Clear() ;
    }
    
    // 关闭面板
    private void Close()
    {
        // Bag and storage both open the "背包" window with a different mode; both treasure areas
        // open "宝藏".
        switch( bigPosition )
        {
            // 背包
            case 0 : 
                {
                    Dictionary<string,string> modePanel = new Dictionary<string,string>();
                    modePanel["mode"] = "背包";
                    AFUIManager.GetInstance().Open( "afmenu" , new FullShieldWindowMsg( "背包", null, modePanel ) );
                    break ;
                } 
            // 仓库
            case 1 : 
                {
                    Dictionary<string,string> modePanel = new Dictionary<string,string>();
                    modePanel["mode"] = "仓库";
                    AFUIManager.GetInstance().Open( "afmenu" , new FullShieldWindowMsg( "背包", null, modePanel ) );
                    break ;
                } 
            case 2 : AFUIManager.GetInstance().Open( "afmenu" , new FullShieldWindowMsg( "宝藏", null, null ) ); break ;
            case 3 : AFUIManager.GetInstance().Open( "afmenu" , new FullShieldWindowMsg( "宝藏", null, null ) ); break ;
        }
    }
    
    
    // 分解按钮回调
    public void OnBreakDownClick()
    {
        // Reads the selection from the cells, so empty cells are skipped even when they are marked
        // selected.
        List<InterItem> alist = FilterItem() ;
        if( alist.Count == 0 )
        {
            Global.Alert( "你未选中装备，无法分解" ) ;
            return ;
        }
        // 检查是否有装备已经镶嵌有宝石
        string text ;
        if( CheckHasStone( alist ) )
        {
            text = "有装备镶嵌有宝石，是否继续分解？";
        }
        else
        {
            text = "确定分解选中的物品吗？" ;
        }
        ConfirmWindowParam param ;
        param       =  new ConfirmWindowParam();
        param.text  =  text ;
        // The dialog is requested by message 32879, and the answer comes back through OnConfirmOk.
        param.clickbutton =  OnConfirmOk ;
        MsgDispatch.SendMsg( 32879 , param ) ;
    }
    // Confirm确定时的分解
    private void OnConfirmOk(bool result)
    {
        if( result )
        {
            // Re-reads the selection when the answer arrives, and passes the area's capacity from
            // GetAllCount.
            new EquipBreakDowner().BreakDown( bigPosition , GetAllCount() , FilterItem() ) ;
        }
    }
    
    // 全选回调
    public void OnAllToggle()
    {
        bool isAllSelected = allToggle.value ;
        foreach( OneKeyBreakDownItem item in itemList )
        {
            // Empty cells are marked too; FilterItem drops them later.
            item.SetSelected( isAllSelected );
        }
    }
    
    public  void ClickSound()
    {
        Global.OpenCloseSound();
    }
    
    public  delegate bool CheckItemPosition( InterItem it ) ;
    
    // 是否是背包中的物品
    private bool IsInBag( InterItem it )
    {
        // Both bounds are inclusive, so the bag range covers positions 0–50, storage 1000–1100,
        // and each treasure area 2000–2049 or 3000–3049.
        return CheckPositionBetween( it , 0 , 50 ) ;
    }
    
    // 是否是仓库中物品
    private bool IsInStorage( InterItem it )
    {
        return CheckPositionBetween( it , 1000 , 1100 ) ;
    }
    
    // 是否是宝藏1中的物品
    private bool IsInBaoZang1( InterItem it )
    {
        return CheckPositionBetween( it , 2000 , 2049 ) ;
    }
    
    // 是否是宝藏2中的物品
    private bool IsInBaoZang2( InterItem it )
    {
        return CheckPositionBetween( it , 3000 , 3049 ) ;
    }
    
    // 检查位置
    private bool CheckPositionBetween( InterItem it , int min , int max )
    {
        int position = it.mPosition ;
        return ( (min <= position) && ( position <= max ) ) ;
    }
    
    // 获得当前容量，背包50，仓库100
    private int GetAllCount()
    {
        switch( bigPosition )
        {
            case 0 : return 50 ;
            case 1 : return 100 ;
            case 2 : return 50 ;
            case 3 : return 50 ;
            // Any area other than 0 to 3 yields -1.
            default : return -1 ;
        }
    }
    
    
    // 获取选中的物品列表
    private List<InterItem> FilterItem()
    {
        List<InterItem> itList = new List<InterItem>() ;
        foreach( OneKeyBreakDownItem item in itemList )
        {
            if( item.IsSelected() && item.GetInterItem() != null )
                itList.Add( item.GetInterItem() ) ;
        }
        return itList ;
    }
    
    // 是否有镶嵌有宝石的装备
    private bool CheckHasStone( List<InterItem> itList )
    {
        foreach( InterItem item in itList )
        {
            // One item with a stone is enough to switch to the warning text.
            if( EquipUtil.CheckHasStone( item ) )
                return true ;
        }
        return false ;
    }
    
}
