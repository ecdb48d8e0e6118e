<%@ Control Language="C#" AutoEventWireup="true" Inherits="DataSourceLoginsControl" %>
<%@ Register TagPrefix="dv" TagName="DataSourceLoginItem" Src="~/DataSourceLoginItemControl.ascx" %>
<asp:UpdatePanel ID="upanDataSourceCnx" runat="server">
    <ContentTemplate>
        <zv:HighlightLabel ID="labError" runat="server" />
        <asp:LinkButton ID="lnkNewDataSourceLogin" runat="server" Text="New data source login" OnClick="NewDataSourceLoginsItem_Click" />
        <asp:Panel ID="panNewDataSourceLogin" runat="server">
            <asp:Label ID="labAddNewDataSourceLogin" runat="server" Text="New data source login" />
            <dv:DataSourceLoginItem ID="DataSourceLoginItemControl1" runat="server" />
            <asp:ImageButton ID="imaAdd" runat="server" AlternateText="Add" OnClick="Add_Click" />
            <asp:ImageButton ID="imaCancelAdd" runat="server" AlternateText="Cancel" OnClick="CancelAdd_Click" />
        </asp:Panel>
        <zv:GridView ID="gridDataSourceLogins" runat="server" DataSourceID="dsDataSourceLogins" AutoGenerateColumns="false" DataKeyNames="DataSource,UserID"
            OnRowEditing="gridDataSourceLogins_RowEditing" OnRowUpdating="gridDataSourceLogins_RowUpdating" OnRowUpdated="gridDataSourceLogins_RowUpdated"
            OnRowCancelingEdit="gridDataSourceLogins_RowCancelingEdit" OnRowDeleted="gridDataSourceLogins_RowDeleted" OnRowDataBound="gridDataSourceLogins_RowDataBound" OnRowCreated="gridDataSourceLogins_RowCreated">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:ImageButton ID="imaEdit" runat="server" CommandName="Edit" AlternateText="Edit" />
                        <asp:ImageButton ID="imaDelete" runat="server" CommandName="Delete" AlternateText="Delete" />
                    </ItemTemplate>
                    <EditItemTemplate>
                        <asp:ImageButton ID="imaUpdate" runat="server" CommandName="Update" AlternateText="OK" />
                        <asp:ImageButton ID="imaCancel" runat="server" CommandName="Cancel" AlternateText="Cancel" />
                    </EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Data source / user">
                    <ItemTemplate><asp:Label ID="labDataSource2" runat="server" Text='<%# Eval("DataSource") %>' /> <asp:Label ID="labUserID2" runat="server" Text='<%# Eval("UserID") %>' /></ItemTemplate>
                    <EditItemTemplate><dv:DataSourceLoginItem ID="EditDataSourceLoginItemControl1" runat="server" OnLoad="EditDataSourceLoginItemControl1_Load" /></EditItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Password">
                    <ItemTemplate><asp:Label ID="labPassword2" runat="server" Text='<%# Eval("Password") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </zv:GridView>
        <asp:ObjectDataSource ID="dsDataSourceLogins" runat="server" TypeName="DVWEB.DWDataSourceLoginItems" SelectMethod="GetDataSourceLoginItems"
            DeleteMethod="DeleteDataSourceLoginItem" UpdateMethod="UpdateDataSourceLoginItem" OnSelected="dsDataSourceLogins_Selected">
            <DeleteParameters><asp:Parameter Name="Password" /></DeleteParameters>
            <UpdateParameters><asp:Parameter Name="DataSource2" /><asp:Parameter Name="UserID2" /><asp:Parameter Name="Password2" /><asp:Parameter Name="Password" /></UpdateParameters>
        </asp:ObjectDataSource>
    </ContentTemplate>
</asp:UpdatePanel>
