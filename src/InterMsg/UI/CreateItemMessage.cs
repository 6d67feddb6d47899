/// <summary>
/// Single message code, CIM_ORDER_CREATE_ITEM_MSG, with the value 32798.
/// </summary>
public enum CreateItemMessage
{
	CIM_ORDER_CREATE_ITEM_MSG = 32798,
}
