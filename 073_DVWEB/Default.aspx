<%@ Page Language="C#" AutoEventWireup="true" Inherits="Default" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:ImageButton ID="imaLogo" runat="server" ImageUrl="~/Images/logo.png" AlternateText="Home" OnClick="Logo_OnClick" />
        <dv:NavBar ID="ctrlNavBar" runat="server" />
        <div class="zalviroSections">
            <h3><a href="Home.aspx" target="viewContent">Menus</a></h3>
            <asp:TreeView ID="treeMenuItems" runat="server" OnTreeNodeExpanded="treeMenuItems_TreeNodeExpanded" />
            <asp:PlaceHolder ID="liTasksSection" runat="server">
                <h3>Tasks</h3>
                <asp:UpdatePanel ID="upanTasks" runat="server" OnPreRender="upanTasks_PreRender">
                    <ContentTemplate><asp:TreeView ID="treeTasks" runat="server" /></ContentTemplate>
                </asp:UpdatePanel>
            </asp:PlaceHolder>
            <asp:PlaceHolder ID="liCreateSection" runat="server">
                <h3>Create</h3>
                <asp:TreeView ID="treeCreateDashboard" runat="server"><Nodes><asp:TreeNode Text="Dashboard" NavigateUrl="~/Create/Dashboard.aspx" Target="viewContent" /></Nodes></asp:TreeView>
                <asp:TreeView ID="treeCreatePivotTable" runat="server"><Nodes><asp:TreeNode Text="Pivot table" NavigateUrl="~/Create/PivotTable.aspx" Target="viewContent" /></Nodes></asp:TreeView>
            </asp:PlaceHolder>
            <asp:PlaceHolder ID="liPublishSection" runat="server">
                <h3>Publish</h3>
                <asp:TreeView ID="treeFlows" runat="server" />
            </asp:PlaceHolder>
            <h3>Parameters</h3>
            <asp:TreeView ID="treeUsers" runat="server"><Nodes><asp:TreeNode Text="Users" NavigateUrl="~/Parameters/Admin.aspx" Target="viewContent" /></Nodes></asp:TreeView>
            <asp:TreeView ID="treeSecure" runat="server"><Nodes><asp:TreeNode Text="Security" NavigateUrl="~/Secure/Secure.aspx" Target="viewContent" /></Nodes></asp:TreeView>
        </div>
        <iframe name="viewContent" src="Home.aspx" style="width:100%;height:600px;border:0"></iframe>
    </form>
</body>
</html>
