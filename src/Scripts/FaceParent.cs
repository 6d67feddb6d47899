/*
 * On each enable, every child whose name parses as an integer gets that name as its sprite and a
 * 70×70 collider.
 */
using UnityEngine;

public class FaceParent : MonoBehaviour
{
    void OnEnable()
    {
        int n;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            Vector3 size = new Vector3(70f, 70f);

            if (int.TryParse(t.gameObject.name, out n))
            {
                t.gameObject.GetComponent<UISprite>().spriteName = t.gameObject.name;
                t.gameObject.GetComponent<BoxCollider>().size = size;
            }
        }
    }
}
