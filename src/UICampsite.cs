/// <summary>
/// Panel whose show handler and Start method both do nothing.
/// </summary>
public class UICampsite : UIBase {

    public override void OnShow(params object[] args) {
    }

    private void Start() {
        
    }

}
