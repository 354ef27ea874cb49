/*
 * Animates numbered routes, each a chain of path sprites that ends in a node sprite. PlayRoute
 * hides one route, marks it moving and enables the component. On every interval longer than 0.3 s,
 * Update reveals the next path sprite of every moving route; after a route's last sprite it shows
 * the node and marks the route done. The component disables itself once no route is moving.
 */
using UnityEngine;


[System.Serializable]
public class CRoute
{
    public int status;              // 0:隐藏  1:结束  2:移动
    public int offset;

    [SerializeField]
    public UISprite[] path;

    [SerializeField]
    public UISprite Node;    
}

public class CUIRoute : MonoBehaviour {

    private float startTime = 0;
    private float intervalTime = 0.3f;

    public CRoute[]	routeInfo = new CRoute[10];

    public void PlayRoute(int index)
    {
        if( index < 0 || index >= routeInfo.Length )
            return;

        SetRouteStatus(index, true);

        routeInfo[index].status = 2;
        routeInfo[index].offset = 0;

        startTime = 0;
        enabled = true;
    }

    // hide := false 显示路线
    public void SetRouteStatus(int index, bool hide)
    {
        if (index < 0 || index >= routeInfo.Length)
            return;

        // This also cancels any running animation on the route, since Update advances only status
        // 2.
        routeInfo[index].status = hide == true ? 0 : 1;
        // 显示节点

		NGUITools.SetActive(routeInfo[index].Node.gameObject, !hide);

        foreach (UISprite sprite in routeInfo[index].path)
        {
			NGUITools.SetActive(sprite.gameObject, !hide);
        }
    }

    /// <summary>
    /// true shows every route at once, and false hides them all.
    /// </summary>
    public void SetActive(bool value)
    {
        for (int index = 0; index < routeInfo.Length; ++index )
        {
            SetRouteStatus(index, !value);
        }
    }

    private void Next(int index)
    {
        if (index < 0 || index >= routeInfo.Length)
            return;

        if (routeInfo[index].status != 2)
            return;

        // A route with three path sprites shows them on three ticks and its node on the fourth.
        if (routeInfo[index].offset == routeInfo[index].path.Length)
        {
			NGUITools.SetActive(routeInfo[index].Node.gameObject, true);
            routeInfo[index].status = 1;
            return;
        }

        //显示
        int os = routeInfo[index].offset++;
        NGUITools.SetActive(routeInfo[index].path[os].gameObject, true);
    }

    void Update()
    {
        startTime += Time.deltaTime;
        if (startTime > intervalTime)
        {
            for (int idx = 0; idx < routeInfo.Length; ++idx)
            {
                if (routeInfo[idx].status == 2)
                {
                    Next(idx);
                }
            }
            startTime = 0;
        }


        // Returns while any route is still moving, so the component stays enabled only as long as
        // it has work.
        foreach (CRoute route in routeInfo)
        {
            if (route.status == 2)
                return;
        }

        enabled = false;
    }
}
