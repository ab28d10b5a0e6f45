/*
 * A footer handler's contract: initialise, set up, hide, and handle its four navigation button
 * clicks.
 */
using System;

public interface FooterHandlerInterface
{
    void Initialize();

    void Setup();

    void OnHide();

    void OnHomeClick(object sender, EventArgs e);

    void OnShopClick(object sender, EventArgs e);

    void OnFriendClick(object sender, EventArgs e);

    void OnCustomizeClick(object sender, EventArgs e);
}
