<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Menus_MenuItemFileFolder" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Import Namespace="DVWEB" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <zv:HighlightLabel ID="labError" runat="server" />
    <input type="file" id="zalviroUploadFiles" multiple="multiple" onchange="zalviroUpload(this)" />
    <asp:UpdatePanel ID="upanMenuItems" runat="server">
        <ContentTemplate>
            <asp:ObjectDataSource ID="dsMenuItems" runat="server" TypeName="DVWEB.DWMenuItems" SelectMethod="GetGridItems" />
            <asp:HiddenField ID="hidGridViewPageSize" runat="server" />
            <asp:Button ID="btnGridViewPageSize" runat="server" style="display:none" OnClick="SetGridViewPageSize_Click" />
            <asp:HiddenField ID="hidUserInput" runat="server" />
            <zv:GridView ID="gridMenuItems" runat="server" DataSourceID="dsMenuItems" AutoGenerateColumns="false" AllowPaging="true" ShowFooter="true"
                OnRowCommand="gridMenuItems_RowCommand" OnRowCreated="gridMenuItems_RowCreated">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate><asp:HyperLink ID="lnkItem" runat="server" Text='<%# Eval("Text") %>' NavigateUrl='<%# Eval("URL") %>' Target='<%# Eval("target") %>' CssClass='<%# Eval("CssClass") %>' /></ItemTemplate>
                        <FooterTemplate><asp:LinkButton ID="butCreateFolder" runat="server" CommandName="CreateFolder" Text="New folder"
                            OnClientClick="var n = prompt('Folder name'); if (!n) return false; document.getElementById(this.getAttribute('zalviro-dialogresult')).value = n;" /></FooterTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField>
                        <ItemTemplate><%# Container.DataItem is DWMenuItems.FileLink ? ((DWMenuItems.FileLink)Container.DataItem).Size.ToString() : "" %></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField>
                        <ItemTemplate><%# Container.DataItem is DWMenuItems.FileLink ? ((DWMenuItems.FileLink)Container.DataItem).Modification.ToString() : "" %></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField>
                        <ItemTemplate>
                            <asp:LinkButton ID="butDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("URL") %>' Text="Delete" Visible='<%# Container.DataItem is DWMenuItems.FileLink && ((DWMenuItems.FileLink)Container.DataItem).CanDelete %>' />
                            <asp:LinkButton ID="butRename" runat="server" CommandName="RenameItem" CommandArgument='<%# Eval("URL") %>' Text="Rename" Visible='<%# Container.DataItem is DWMenuItems.FileLink && ((DWMenuItems.FileLink)Container.DataItem).CanRename %>'
                                OnClientClick='<%# "var n = prompt(\"New name\"); if (!n) return false; document.getElementById(\"" + hidUserInput.ClientID + "\").value = n;" %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </zv:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
    <script type="text/javascript">
        // the chosen files go to /UploadFile.ashx with this folder's query string, then the grid lists them
        function zalviroUpload(input) {
            var data = new FormData(), names = [];
            for (var i = 0; i < input.files.length; i++) { data.append("file" + i, input.files[i]); names.push(input.files[i].name); }
            var request = new XMLHttpRequest();
            request.open("POST", "<%= ResolveUrl("~/UploadFile.ashx") %>" + window.location.search);
            request.onload = function () {
                var answer = JSON.parse(request.responseText);
                if (answer.success == "1") __doPostBack("<%= gridMenuItems.ClientID %>", "fileupload|" + names.join("|"));
                else alert(answer.errorMessage);
            };
            request.send(data);
        }
    </script>
</asp:Content>
