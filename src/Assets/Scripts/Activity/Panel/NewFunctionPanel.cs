/*
 * Creates a notice prefab at this panel's local origin, registers it with the controller
 * singleton, and has the controller fill it from the JSON string and show or queue it.
 */
using UnityEngine;
using AFEngine;

public class NewFunctionPanel : MonoBehaviour
{
    public GameObject prefab;

    void AddNotice(string xml)
    {
        GameObject panel = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
        panel.transform.parent = transform;
        panel.transform.localScale = Vector3.one;
        panel.transform.localPosition = Vector3.zero;

        NewFunctionNoticeController controller = NewFunctionNoticeController.Instance;
        controller.SetNewFunctionNotice(panel.GetComponent<NewFunctionNotice>());
        controller.ParseXmlAndTween(xml);
    }
}
