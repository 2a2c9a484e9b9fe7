/*
 * Contract for deployment work on a live instance: creating its agent client, loading deployment
 * settings, applying a deployment form's changes, and finding the instance tied to a tree node.
 */
using Scada.Admin.App.Code;
using System.Windows.Forms;

namespace SelroTor.Interfaces {
    public interface IDeployCore {
        //建立Agent前置链接实例
        void InitAgentClient(LiveInstance liveInstance);

        //加载部署信息
        void LoadDeploymentConfig();

        void HandleDeploymentChanges(IDeploymentForm deploymentForm, LiveInstance liveInstance);

        bool FindInstanceForDeploy(TreeNode treeNode, out TreeNode instanceNode, out LiveInstance liveInstance);


    }
}
