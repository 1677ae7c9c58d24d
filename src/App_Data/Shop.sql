CREATE TABLE Shop (shopid int PRIMARY KEY, username nvarchar(50), password nvarchar(50),
shopname nvarchar(50), branchid int, activated bit)
GO
CREATE PROCEDURE Validate_Shop @Username nvarchar(50), @Password nvarchar(50) AS
DECLARE @shopid int = -1, @activated bit = 1
SELECT @shopid = shopid, @activated = activated FROM Shop
WHERE username = @Username AND password = @Password
IF @activated = 0 RAISERROR ('Account has not been activated.', 16, 1)
ELSE SELECT @shopid
GO
