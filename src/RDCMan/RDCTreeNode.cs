  /*
   * Holds the connection settings shared by nodes of the server tree in three groups (logon,
   * remote desktop size, local resources), each paired with an inherit mode saying whether the
   * group's values are the node's own, its parent's, or a named group's. ReadXml and its three
   * helpers load the groups from XML, and WriteXml writes them back with values only for groups
   * whose mode is None. UpdateSettings copies edits from a SettingsDialog and reports whether
   * anything changed. InheritSettings fills inheriting groups from their source, updating the
   * source first, and does its work once until Invalidate marks the node and its whole subtree
   * stale again.
   */
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Xml;
  using System.Resources;

  namespace RDCMan
  {
    /// <summary>
    /// Base class for nodes in the Server tree
    /// </summary>
    public abstract class RDCTreeNode : TreeNode
    {
      /// <summary>
      /// The standard RDP port, given to every new node as its port before any XML or dialog value
      /// replaces it.
      /// </summary>
      public const int DefaultRDPPort = 3389;

      /// <summary>
      /// Where should we get our logon settings from?
      /// </summary>
      public InheritSettingsType InheritLogonSettings;
      /// <summary>
      /// Logon group fields; InheritSettings overwrites all four when the logon mode is not None
      /// and a source node is found.
      /// </summary>
      public string userName;
      public string domain;
      public int port;
      public bool connectToConsole;

      /// <summary>
      /// Where should we get our remote desktop settings from?
      /// </summary>
      public InheritSettingsType InheritRemoteDesktop;
      /// <summary>
      /// Only meaningful when RemoteDesktopSizeSameAsClientAreaSize is false; WriteXml omits the
      /// size otherwise.
      /// </summary>
      public RDCSize RemoteDesktopSize;
      public bool RemoteDesktopSizeSameAsClientAreaSize;

      /// <summary>
      /// Where should we get our local resource settings from?
      /// </summary>
      public InheritSettingsType InheritLocalResources;
      /// <summary>
      /// Local resources group; the two enum fields are stored in XML as their integer values.
      /// </summary>
      public Client.AudioRedirectionMode AudioRedirectionMode;
      public Client.KeyboardHookMode KeyboardHookMode;
      public bool RedirectDrives;
      public bool RedirectPrinters;
      public bool RedirectPorts;
      public bool RedirectSmartCards;

      // Do we need to copy inherited settings from parent?
      protected bool needToUpdateInheritedSettings;
      /// <summary>
      /// Always holds encrypted text; clearTextPassword encrypts on set and decrypts on get, while
      /// encryptedPassword passes the stored text through unchanged.
      /// </summary>
      private string password;

      /// <summary>
      /// Every node starts inheriting each page from its parent, with the values a new dialog's
      /// SetDefaults leaves, so a node with no parent still has values to connect with.
      /// </summary>
      protected RDCTreeNode()
      {
        // These descriptions are the keys GetInheritSettings compares against, so changing one
        // changes which text finds that group.
        this.InheritLogonSettings = new InheritSettingsType("Logon Settings");
        this.InheritRemoteDesktop = new InheritSettingsType("Remote Desktop");
        this.InheritLocalResources = new InheritSettingsType("Local Resources");
        this.port = DefaultRDPPort;
        this.RemoteDesktopSize = new RDCSize(1024, 768);
        this.RemoteDesktopSizeSameAsClientAreaSize = true;
        this.KeyboardHookMode = Client.KeyboardHookMode.FullScreenClient;
        // Starts stale so the first InheritSettings call performs the copy instead of returning at
        // once.
        this.needToUpdateInheritedSettings = true;
      }

      /// <summary>
      /// Node-specific behavior left to subclasses; nothing in this class calls these members
      /// itself.
      /// </summary>
      public abstract void Show();
      public abstract void Hide();

      public abstract void Connect();
      public abstract void Disconnect();

      public abstract void DoPropertiesDialog();

      public abstract bool CanRemove();
      public abstract bool RequestRemove(TreeNodeCollection parentNodes);
      public abstract void DoRemove();

      public abstract bool IsConnected();
      public abstract bool CanDrag();

      public abstract void AddToThumbnailList(ArrayList list);

      /// <summary>
      /// Matches the description text against the logon, remote desktop and local resources
      /// settings. Any other text throws.
      /// </summary>
      public InheritSettingsType GetInheritSettings(string description)
      {
        // String.Equals is ordinal and case-sensitive, so "logon settings" in lower case does not
        // match.
        if (String.Equals(description, InheritLogonSettings.Description))
        {
          return InheritLogonSettings;
        }

        if (String.Equals(description, InheritRemoteDesktop.Description))
        {
          return InheritRemoteDesktop;
        }

        if (String.Equals(description, InheritLocalResources.Description))
        {
          return InheritLocalResources;
        }

        throw new Exception("Unexpected InheritSettingsType '" + description + "'");
      }

      /// <summary>
      /// Get the 0-based tree depth of this node
      /// </summary>
      /// <returns>tree depth</returns>
      public int GetDepth()
      {
        // A node at the top level of the TreeView has a null Parent and gets 0; its child gets 1,
        // and so on.
        int depth = 0;
        for (TreeNode node = this.Parent; node != null; node = node.Parent)
        {
          ++depth;
        }

        return depth;
      }

      public ServerTree ServerTree
      {
        get
        {
          // Reads the global main form, so this property works only once MainForm.TheForm is set.
          return MainForm.TheForm.ServerTree;
        }
      }

      public string ParentPath
      {
        get
        {
          // Top-level nodes have no Parent, so the tree's root name stands in for a parent path.
          if (this.Parent == null)
          {
            return ServerTree.RootName;
          }
          // TreeNode.FullPath joins node texts from the top down with the TreeView's path
          // separator.
          return this.Parent.FullPath;
        }
      }

      public string clearTextPassword
      {
        get
        {
          // Decrypts on every read; nothing keeps the clear text between calls.
          return Crypto.Services.DecryptString(this.password);
        }

        set
        {
          this.password = Crypto.Services.EncryptString(value);
        }
      }

      public string encryptedPassword
      {
        get
        {
          // XML reading, writing and inheritance use this property, so passwords move between
          // nodes and files only in encrypted form.
          return this.password;
        }

        set
        {
          this.password = value;
        }
      }

      private string SafeInnerText(XmlNode node)
      {
        // An empty element such as <userName/> has no child text node, so the field becomes ""
        // instead of a null dereference.
        if (node == null)
        {
          return "";
        }

        return node.InnerText;
      }

      public void ReadXml(XmlNode node)
      {
        // Accepts both loose logon elements directly under the node (including the "username"
        // spelling) and the grouped logonSettings, remoteDesktop and localResources elements that
        // WriteXml produces; any other name throws.
        switch (node.Name)
        {
          case "username":
          case "userName":
            this.userName = SafeInnerText(node.FirstChild);
            break;

          case "password":
            this.encryptedPassword = SafeInnerText(node.FirstChild);
            break;

          case "domain":
            this.domain = SafeInnerText(node.FirstChild);
            break;

          case "port":
            // Unlike the string fields, port and connectToConsole read FirstChild directly, so an
            // empty element throws here rather than yielding a default.
            this.port = MainForm.TheForm.FmtCvrt.ToInt32(node.FirstChild.InnerText);
            break;

          case "connectToConsole":
            // Case-insensitive, so "True" as written by bool.ToString matches; any other text
            // gives false.
            this.connectToConsole = (String.Compare(node.FirstChild.InnerText, "true", true) == 0);
            break;

          case "inheritLogon":
            // Only the logon group has this flat form: true maps to FromParent, anything else to
            // None.
            this.InheritLogonSettings.Kind =
              String.Compare(node.FirstChild.InnerText, "true", true) == 0 ?
                InheritType.FromParent :
                InheritType.None;
            break;

          case "logonSettings":
            {
              // A missing inherit attribute makes GetAttributeNode return null and .Value throw; a
              // value other than the three listed leaves the mode as it was.
              switch (((XmlElement)node).GetAttributeNode("inherit").Value)
              {
                case "FromGroup":
                  this.InheritLogonSettings.Kind = InheritType.FromGroup;
                  // For FromGroup only the first child's text, the group name, is read; no logon
                  // values are loaded.
                  this.InheritLogonSettings.GroupName = node.FirstChild.InnerText;
                  break;
                case "FromParent":
                  this.InheritLogonSettings.Kind = InheritType.FromParent;
                  break;
                case "None":

                  this.InheritLogonSettings.Kind = InheritType.None;
                  // Values are read only for None, matching WriteXml, which writes them only in
                  // that case; each child must be a name ReadLogonSettingsXml knows or loading
                  // stops with an exception.
                  foreach (XmlNode childNode in node.ChildNodes)
                  {
                    ReadLogonSettingsXml(childNode);
                  }

                  break;
              }
            }

            break;

          case "remoteDesktop":
            {
              switch (((XmlElement)node).GetAttributeNode("inherit").Value)
              {
                case "FromGroup":
                  this.InheritRemoteDesktop.Kind = InheritType.FromGroup;
                  this.InheritRemoteDesktop.GroupName = node.FirstChild.InnerText;
                  break;
                case "FromParent":
                  this.InheritRemoteDesktop.Kind = InheritType.FromParent;
                  break;
                case "None":

                  this.InheritRemoteDesktop.Kind = InheritType.None;
                  foreach (XmlNode childNode in node.ChildNodes)
                  {
                    ReadRemoteDesktopXml(childNode);
                  }

                  break;
              }
            }

            break;

          case "localResources":
            {
              switch (((XmlElement)node).GetAttributeNode("inherit").Value)
              {
                case "FromGroup":
                  this.InheritLocalResources.Kind = InheritType.FromGroup;
                  this.InheritLocalResources.GroupName = node.FirstChild.InnerText;
                  break;
                case "FromParent":
                  this.InheritLocalResources.Kind = InheritType.FromParent;
                  break;
                case "None":

                  this.InheritLocalResources.Kind = InheritType.None;
                  foreach (XmlNode childNode in node.ChildNodes)
                  {
                    ReadLocalResourcesXml(childNode);
                  }

                  break;
              }
            }

            break;

          default:
            throw new Exception("Unexpected Xml node '" + node.Name + "'");
        }
      }

      public void ReadLogonSettingsXml(XmlNode node)
      {
        // Null for an empty element; the string cases tolerate that through SafeInnerText, the
        // port and console cases do not.
        XmlNode inner = node.FirstChild;
        switch (node.Name)
        {
          // Only the "userName" spelling is accepted inside the group, unlike the loose form in
          // ReadXml.
          case "userName":
            this.userName = SafeInnerText(inner);
            break;

          case "password":
            this.encryptedPassword = SafeInnerText(inner);
            break;

          case "domain":
            this.domain = SafeInnerText(inner);
            break;

          case "port":
            this.port = MainForm.TheForm.FmtCvrt.ToInt32(inner.InnerText);
            break;

          case "connectToConsole":
            this.connectToConsole = (String.Compare(inner.InnerText, "true", true) == 0);
            break;

          default:
            throw new Exception("Unexpected Xml node in logon settings '" + node.Name + "'");
        }
      }

      public void ReadRemoteDesktopXml(XmlNode node)
      {
        XmlNode inner = node.FirstChild;
        switch (node.Name)
        {
          case "sameSizeAsClientArea":
            this.RemoteDesktopSizeSameAsClientAreaSize = (String.Compare(inner.InnerText, "true", true) == 0);
            break;

          case "size":
            // Parses the text WriteXml produced with RDCSize.ToString.
            this.RemoteDesktopSize = RDCSize.FromString(inner.InnerText);
            break;

          default:
            throw new Exception("Unexpected Xml node in remote desktop '" + node.Name + "'");
        }
      }

      public void ReadLocalResourcesXml(XmlNode node)
      {
        XmlNode inner = node.FirstChild;
        switch (node.Name)
        {
          case "audioRedirection":
            // The integer is cast straight to the enum with no range check, so an unknown number
            // becomes an undefined enum value.
            this.AudioRedirectionMode = (Client.AudioRedirectionMode)MainForm.TheForm.FmtCvrt.ToInt32(inner.InnerText);
            break;

          case "keyboardHook":
            this.KeyboardHookMode = (Client.KeyboardHookMode)MainForm.TheForm.FmtCvrt.ToInt32(inner.InnerText);
            break;

          case "redirectDrives":
            this.RedirectDrives = String.Compare(inner.InnerText, "true", true) == 0;
            break;

          case "redirectPorts":
            this.RedirectPorts = String.Compare(inner.InnerText, "true", true) == 0;
            break;

          case "redirectPrinters":
            this.RedirectPrinters = String.Compare(inner.InnerText, "true", true) == 0;
            break;

          case "redirectSmartCards":
            this.RedirectSmartCards = String.Compare(inner.InnerText, "true", true) == 0;
            break;

          default:
            throw new Exception("Unexpected Xml node in local resources '" + node.Name + "'");
        }
      }

      public virtual void WriteXml(XmlTextWriter tw)
      {
        // Each group element is always written, even when inheriting, so ReadXml always finds all
        // three.
        tw.WriteStartElement("logonSettings");
        // Written before any value element; ReadXml takes the inherit attribute from this element
        // and, for FromGroup, the group name from its first child.
        this.InheritLogonSettings.WriteXml(tw);
        if (this.InheritLogonSettings.Kind == InheritType.None)
        {
          tw.WriteStartElement("userName");
          tw.WriteString(this.userName);
          tw.WriteEndElement();

          tw.WriteStartElement("password");
          // The stored encrypted text goes to the file, never the clear password.
          tw.WriteString(this.encryptedPassword);
          tw.WriteEndElement();

          tw.WriteStartElement("domain");
          tw.WriteString(this.domain);
          tw.WriteEndElement();

          tw.WriteStartElement("port");
          tw.WriteString(this.port.ToString());
          tw.WriteEndElement();

          tw.WriteStartElement("connectToConsole");
          // bool.ToString gives "True" or "False", which the case-insensitive compare on read
          // accepts.
          tw.WriteString(this.connectToConsole.ToString());
          tw.WriteEndElement();
        }
        tw.WriteEndElement();

        tw.WriteStartElement("remoteDesktop");
        this.InheritRemoteDesktop.WriteXml(tw);
        if (this.InheritRemoteDesktop.Kind == InheritType.None)
        {
          tw.WriteStartElement("sameSizeAsClientArea");
          tw.WriteString(this.RemoteDesktopSizeSameAsClientAreaSize.ToString());
          tw.WriteEndElement();

          // With the size omitted, reading this file back leaves RemoteDesktopSize at its current
          // value, 1024x768 for a freshly constructed node.
          if (!this.RemoteDesktopSizeSameAsClientAreaSize)
          {
            tw.WriteStartElement("size");
            tw.WriteString(this.RemoteDesktopSize.ToString());
            tw.WriteEndElement();
          }
        }
        tw.WriteEndElement();

        tw.WriteStartElement("localResources");
        this.InheritLocalResources.WriteXml(tw);
        if (this.InheritLocalResources.Kind == InheritType.None)
        {
          tw.WriteStartElement("audioRedirection");
          // Written as integers to match the integer cast in ReadLocalResourcesXml.
          tw.WriteString(((int)this.AudioRedirectionMode).ToString());
          tw.WriteEndElement();

          tw.WriteStartElement("keyboardHook");
          tw.WriteString(((int)this.KeyboardHookMode).ToString());
          tw.WriteEndElement();

          tw.WriteStartElement("redirectDrives");
          tw.WriteString(this.RedirectDrives.ToString());
          tw.WriteEndElement();

          tw.WriteStartElement("redirectPorts");
          tw.WriteString(this.RedirectPorts.ToString());
          tw.WriteEndElement();

          tw.WriteStartElement("redirectPrinters");
          tw.WriteString(this.RedirectPrinters.ToString());
          tw.WriteEndElement();

          tw.WriteStartElement("redirectSmartCards");
          tw.WriteString(this.RedirectSmartCards.ToString());
          tw.WriteEndElement();
        }
        tw.WriteEndElement();
      }

      private void UpdateValue(CheckBox checkBox, ref bool value, ref bool anyChanged)
      {
        // Sets anyChanged only when the value differs and never clears it, so a series of calls
        // accumulates whether any of them changed something.
        bool isChecked = checkBox.Checked;
        if (value != isChecked)
        {
          anyChanged = true;
          value = isChecked;
        }
      }

      private void UpdateValue(TextBox textBox, ref string value, ref bool anyChanged)
      {
        string text = textBox.Text;
        // String != compares contents; a null field against an empty text box counts as a change
        // and stores "".
        if (value != text)
        {
          anyChanged = true;
          value = text;
        }
      }

      //
      // Here are the commonly-shared settings with CanEditProperties nodes
      //
      /// <summary>
      /// Update my node settings from the given dialog.
      /// </summary>
      /// <param name="dlg">source dialog</param>
      protected virtual bool UpdateSettings(SettingsDialog dlg)
      {
        bool anyChanged = false;
        // A null dialog changes nothing and reports false.
        if (dlg == null)
        {
          return anyChanged;
        }

        //
        // Logon Account Settings
        //
        InheritType value = dlg.InheritLogonSettings.GetInheritType();
        // Values below are copied whatever mode is chosen; with an inheriting mode, the next
        // InheritSettings run replaces them from the source.
        if (this.InheritLogonSettings.Kind != value)
        {
          anyChanged = true;
          this.InheritLogonSettings.Kind = value;
        }
        UpdateValue(dlg.userNameTextBox, ref userName, ref anyChanged);

        // The field holds encrypted text, so the dialog text is compared against the decrypted
        // password. The dialog shows a placeholder for a stored password, so only text the user
        // typed is taken.
        if (dlg.passwordTextBox.Modified && dlg.passwordTextBox.Text != this.clearTextPassword)
        {
          anyChanged = true;
          this.clearTextPassword= dlg.passwordTextBox.Text;
        }
        UpdateValue(dlg.domainTextBox, ref domain, ref anyChanged);
        // The up-down Value is a decimal; the int is promoted for the compare, so 3390m against
        // 3389 counts as a change and stores 3390.
        if (this.port != dlg.portUpDown.Value)
        {
          anyChanged = true;
          this.port = (int)dlg.portUpDown.Value;
        }

        UpdateValue(dlg.connectToConsoleCheckBox, ref connectToConsole, ref anyChanged);

        //
        // Remote Desktop Settings
        //
        value = dlg.InheritRemoteDesktop.GetInheritType();
        if (this.InheritRemoteDesktop.Kind != value)
        {
          anyChanged = true;
          this.InheritRemoteDesktop.Kind = value;
        }
        if (RemoteDesktopSizeSameAsClientAreaSize != dlg.rdsSameAsCARadio.Checked)
        {
          anyChanged = true;
          RemoteDesktopSizeSameAsClientAreaSize = dlg.rdsSameAsCARadio.Checked;
        }
        // When the client area size is chosen, the stored size is left as it was rather than
        // cleared.
        if (!this.RemoteDesktopSizeSameAsClientAreaSize)
        {
          RDCSize rdcSize;
          // The first checked radio wins; if none of the four fixed sizes is checked, the custom
          // button's text is parsed, e.g. "1600 x 900" style text goes through RDCSize.FromString.
          if (dlg.rds640x480radio.Checked)
          {
            rdcSize = new RDCSize(640, 480);
          }
          else if (dlg.rds800x600radio.Checked)
          {
            rdcSize = new RDCSize(800, 600);
          }
          else if (dlg.rds1024x768radio.Checked)
          {
            rdcSize = new RDCSize(1024, 768);
          }
          else if (dlg.rds1280x1024radio.Checked)
          {
            rdcSize = new RDCSize(1280, 1024);
          }
          else
          {
            rdcSize = RDCSize.FromString(dlg.rdsCustomButton.Text);
          }

          if (RemoteDesktopSize != rdcSize)
          {
            anyChanged = true;
            RemoteDesktopSize = rdcSize;
          }
        }

        //
        // Local Resources Settings
        //
        value = dlg.InheritLocalResources.GetInheritType();
        if (this.InheritLocalResources.Kind != value)
        {
          anyChanged = true;
          this.InheritLocalResources.Kind = value;
        }

        // The stored mode is turned into display text for the compare, and the combo text is
        // converted back to a mode only when they differ.
        if (dlg.AudioRedirectionModeComboBox.Text != Client.GetAudioRedirectionText(AudioRedirectionMode))
        {
          anyChanged = true;
          AudioRedirectionMode = Client.GetAudioRedirectionMode(dlg.AudioRedirectionModeComboBox.Text);
        }

        if (dlg.KeyboardHookModeComboBox.Text != Client.GetKeyboardHookText(KeyboardHookMode))
        {
          anyChanged = true;
          KeyboardHookMode = Client.GetKeyboardHookMode(dlg.KeyboardHookModeComboBox.Text);
        }
        UpdateValue(dlg.RedirectDrivesCheckBox, ref RedirectDrives, ref anyChanged);
        UpdateValue(dlg.RedirectPortsCheckBox, ref RedirectPorts, ref anyChanged);
        UpdateValue(dlg.RedirectPrintersCheckBox, ref RedirectPrinters, ref anyChanged);
        UpdateValue(dlg.RedirectSmartCardsCheckBox, ref RedirectSmartCards, ref anyChanged);

        return anyChanged;
      }

      public virtual bool CanDrop(RDCTreeNode targetNode)
      {
        // The base refuses every drop; subclasses that accept drops override this.
        return false;
      }

      public virtual bool CanEditProperties()
      {
        return true;
      }

      public virtual bool ChangeImageIndex(ImageConstants index)
      {
        // Normal and selected images are kept identical; the result tells the caller whether
        // either index actually moved, e.g. true if only SelectedImageIndex differed.
        bool changed = false;
        if (this.ImageIndex != (int)index)
        {
          this.ImageIndex = (int)index;
          changed = true;
        }
        if (this.SelectedImageIndex != (int)index)
        {
          this.SelectedImageIndex = (int)index;
          changed = true;
        }
        return changed;
      }

      public void Invalidate()
      {
        // Marks this node and, through the recursion, every descendant stale; each child is cast
        // to RDCTreeNode, so a child of any other TreeNode type throws InvalidCastException.
        this.needToUpdateInheritedSettings = true;
        foreach(RDCTreeNode node in Nodes)
        {
          node.Invalidate();
        }
      }

      public virtual bool InheritSettings()
      {
        bool anyInherited = false;
        // Already up to date, so nothing is copied and false is returned.
        if (!this.needToUpdateInheritedSettings)
        {
          return anyInherited;
        }
        // Cleared before resolving sources so that a cycle of nodes inheriting from each other
        // ends when the recursion reaches a node already visited, instead of recursing forever.
        this.needToUpdateInheritedSettings = false;

        RDCTreeNode source = null;
        switch (this.InheritLogonSettings.Kind)
        {
          case InheritType.None:
            source = null;
            break;
          case InheritType.FromParent:
            // A top-level node has no RDCTreeNode parent, so source is null and the node keeps its
            // own values.
            source = this.Parent as RDCTreeNode;
            break;
          case InheritType.FromGroup:
            // If no group by that name is found, source is null and the group's values stay as
            // they are.
            source = MainForm.TheForm.ServerTree.FindGroupByName(this.InheritLogonSettings.GroupName);
            break;
          default:
            throw new Exception("Unexpected Logon Settings Inheritance");
        }
        if (source != null)
        {
          anyInherited = true;
          // The source is resolved first so chains work: a grandchild inheriting from a child that
          // inherits from a group with mode None gets the group's values in one call.
          source.InheritSettings();
          this.userName = source.userName;
          // Copies the encrypted text as is; no decryption happens on inheritance.
          this.encryptedPassword = source.encryptedPassword;
          this.domain = source.domain;
          this.port = source.port;
          this.connectToConsole = source.connectToConsole;
        }

        // The same source variable is reused; each switch sets it afresh before the null check.
        switch (this.InheritRemoteDesktop.Kind)
        {
          case InheritType.None:
            source = null;
            break;
          case InheritType.FromParent:
            source = this.Parent as RDCTreeNode;
            break;
          case InheritType.FromGroup:
            source = MainForm.TheForm.ServerTree.FindGroupByName(this.InheritRemoteDesktop.GroupName);
            break;
          default:
            throw new Exception("Unexpected Remote Desktop Inheritance");
        }
        if (source != null)
        {
          anyInherited = true;
          source.InheritSettings();
          this.RemoteDesktopSizeSameAsClientAreaSize = source.RemoteDesktopSizeSameAsClientAreaSize;
          this.RemoteDesktopSize = source.RemoteDesktopSize;
        }

        switch (this.InheritLocalResources.Kind)
        {
          case InheritType.None:
            source = null;
            break;
          case InheritType.FromParent:
            source = this.Parent as RDCTreeNode;
            break;
          case InheritType.FromGroup:
            source = MainForm.TheForm.ServerTree.FindGroupByName(this.InheritLocalResources.GroupName);
            break;
          default:
            throw new Exception("Unexpected Local Resources Inheritance");
        }
        if (source != null)
        {
          anyInherited = true;
          source.InheritSettings();
          this.AudioRedirectionMode = source.AudioRedirectionMode;
          this.KeyboardHookMode = source.KeyboardHookMode;
          this.RedirectDrives = source.RedirectDrives;
          this.RedirectPorts = source.RedirectPorts;
          this.RedirectPrinters = source.RedirectPrinters;
          this.RedirectSmartCards = source.RedirectSmartCards;
        }

        // True whenever any group had a source, even if the copied values equal the ones already
        // held.
        return anyInherited;
      }
    } // RDCTreeNode
  } // Namespace
