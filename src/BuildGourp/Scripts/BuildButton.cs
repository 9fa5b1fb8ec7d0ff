/*
 * Button handler that calls map.Build(false) each time the attached UIButton is clicked.
 */
using Libs;
using Libs.Unity.Attributes;

public class BuildButton : YcBehaviour
{
    [MonoBean]
    private BuildingMap map;

    public void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            map.Build(false);
        }));
    }
}
